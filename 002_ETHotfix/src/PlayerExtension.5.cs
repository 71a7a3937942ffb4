/*
 * Extension methods on Player and Role that keep per-battle state, schedule push notifications,
 * apply feature unlocks and forward common checks to Role. Battle state sits in the player's Other
 * store under keys that the s_Battle* tables produce from the BattleType's integer value, so each
 * battle type has its own seed, team, enemy, tactics, hook, log, inherit, teams and fills entries.
 * The Add* methods write these entries, the Get* and Check* methods read them, and RemoveBattle
 * and CommonError clear them together. Push methods compute a trigger time and write it,
 * fire-and-forget, to a Redis hash field keyed by the player's Guid. DoUnlock records an unlock
 * once and runs its side effects, sometimes recursing into further unlocks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public static partial class PlayerExtension
    {
        /// <summary>
        /// Starts a battle record for one battle type from a team. When teamDb is not given, the
        /// team for teamType is used. The seed is stored last, so the comparison below always sees
        /// the seed from the previous call.
        /// </summary>
        public static void AddBattle(this Player self, BattleType battleType, long seed, TeamType teamType, bool tactics = true, DData teamDb = null)
        {
            var type = (int)battleType;
            if (teamDb == null)
            {
                teamDb = self.GetTeamDb(teamType);
            }

            // 如果是常规关卡从战斗者获取第二阶段时候检查种子一致性
            // 如果种子不一致则可能配置本身被修改 (高概率由GM修改配置导致)
            // 无法二次预测结果 重新消耗体力进行战斗
            if (battleType == BattleType.Normal || battleType == BattleType.Tower)
            {
                if (self.GetBattleSeed(battleType) != seed)
                {
                    self.Other.Remove(s_BattleHook.Get(type));
                    self.Other.Remove(s_BattleHookResult.Get(type));
                }
            }

            // FillBattleTeamDb runs before the team is stored, so the team saved under
            // s_BattleTeam is the one it has just processed.
            FillBattleTeamDb(self, teamDb, type);

            self.Other.SetLong(s_BattleSeed.Get(type), seed);
            self.Other.SetData(s_BattleTeam.Get(type), teamDb);
            // Tactics are a snapshot taken from the profile at this call; a later change to the
            // profile does not alter the stored list.
            if (tactics)
            {
                self.Other.Set(s_BattleTactics.Get(type), BattleHelper.GetTacticsList(self.Profile));
            }
        }

        /// <summary>
        /// Looks up the battle team for teamType and this battle type. It wraps the team under the
        /// "team" key and passes it to the DData overload below. A missing team is logged and
        /// nothing is stored.
        /// </summary>
        public static void AddBattleTeam(this Player self, BattleType battleType, BattleCamp battleCamp, TeamType teamType, bool isWave = true)
        {
            var teamDb = self.GetBattleTeamDb(teamType, (int)battleType);
            if (teamDb == null)
            {
                Log.Error($"尝试添加空的队伍: {battleType}  {battleCamp}");
                return;
            }
            self.AddBattleTeam(battleType, battleCamp, new DData("team", teamDb), isWave);
        }

        /// <summary>
        /// Adds one more team to the s_BattleTeams container, creating the container on first use.
        /// Player and enemy camps, and wave and single modes, each keep their own counter, so their
        /// teams never share a slot name.
        /// </summary>
        public static void AddBattleTeam(this Player self, BattleType battleType, BattleCamp battleCamp, DData teamDb, bool isWave = true)
        {
            var type = (int)battleType;
            if (teamDb == null)
            {
                Log.Error($"尝试添加空的队伍: {battleType}  {battleCamp}");
                return;
            }

            var battleTeams = self.GetBattleTeams(battleType);
            if (battleTeams == null)
            {
                battleTeams = new DData();
                self.Other.SetData(s_BattleTeams.Get(type), battleTeams);
            }

            // 当前阵型的战斗队伍可能已经超出了 那么从最大的增加战斗队伍数量存储在maxwave里
            // singal情况下 则存在maxteam里 按照约定玩家只能持有2队 npc只有1队
            int index = 0;
            string key;
            string teamKey;

            if (battleCamp == BattleCamp.Player)
            {
                // The counter key records how many teams of this kind are stored; teamKey is the
                // prefix of the slot name, so a player wave team goes to "wteam", an enemy wave
                // team to "weteam" and an enemy single team to "eteam".
                key = isWave ? "maxwave" : "maxteam";
                teamKey = "team";
            }
            else
            {
                key = isWave ? "maxewave" : "maxeteam";
                teamKey = "eteam";
            }
            if (isWave) teamKey = "w" + teamKey;
            
            // The first team of a kind sets the counter to 2, and each later one adds 1. So the
            // first player wave team is stored as "wteam2", the next as "wteam3", and the counter
            // always holds the highest index used.
            if (!battleTeams.ContainsKey(key))
            {
                battleTeams.SetInt(key, 2);
            }
            else
            {
                battleTeams.AddInt(key, 1);
            }

            index = battleTeams.QueryInt(key, 0);
            battleTeams.SetData($"{teamKey}{index}", teamDb);
        }

        /// <summary>
        /// Starts a battle against a given enemy: it stores the seed and the enemy data only.
        /// Unlike the team overload, it does not compare seeds or clear hook data, and it writes no
        /// team or tactics.
        /// </summary>
        public static void AddBattle(this Player self, BattleType battleType, long seed, DData enemy)
        {
            var type = (int)battleType;
            self.Other.SetLong(s_BattleSeed.Get(type), seed);
            self.Other.SetData(s_BattleEnemy.Get(type), enemy);
        }

        /// <summary>
        /// A null or empty fills set removes the entry instead of storing an empty one, so nothing
        /// is kept under s_BattleFills when there is nothing to fill.
        /// </summary>
        public static void AddBattleFills(this Player self, BattleType battleType, DData data)
        {
            var type = (int)battleType;
            if (data == null || data.Count <= 0)
            {
                self.Other.Remove(s_BattleFills.Get(type));
            }
            else
            {
                self.Other.SetData(s_BattleFills.Get(type), data);
            }
        }

        public static void AddBattleInherit(this Player self, BattleType battleType, DData date)
        {
            var type = (int)battleType;
            self.Other.SetData(s_BattleInherit.Get(type), date);
        }

        public static DData GetBattleInherit(this Player self, BattleType battleType)
        {
            return self.Other.QueryData(s_BattleInherit.Get((int)battleType));
        }

        /// <summary>
        /// The log is written with Set, not SetData, and is read back by GetBattleDb under the same
        /// s_BattleDb key.
        /// </summary>
        public static void AddBattleLog(this Player self, BattleType battleType, DData logDb)
        {
            var type = (int)battleType;
            self.Other.Set(s_BattleDb.Get(type), logDb);
        }

        /// <summary>
        /// Replaces only the stored team for this battle type. It skips FillBattleTeamDb and the
        /// seed check that AddBattle does, and tactics are written only when asked for, since they
        /// default to false here.
        /// </summary>
        public static void AddBattleTeam(this Player self, BattleType battleType, TeamType teamType, bool tactics = false)
        {
            var type = (int)battleType;
            var teamDb = self.GetBattleTeamDb(teamType, type);
            self.Other.SetData(s_BattleTeam.Get(type), teamDb);
            if (tactics)
            {
                self.Other.Set(s_BattleTactics.Get(type), BattleHelper.GetTacticsList(self.Profile));
            }
        }
        
        /// <summary>
        /// Marks the battle type as hooked by storing 1; CheckBattleHook reads it back with a
        /// default of 0, so an absent entry counts as not hooked.
        /// </summary>
        public static void AddBattleHook(this Player self, BattleType battleType)
        {
            var type = (int)battleType;
            self.Other.SetInt(s_BattleHook.Get(type), 1);
        }
        
        /// <summary>
        /// The hook result stays until RemoveBattle runs, or until AddBattle for a Normal or Tower
        /// battle receives a different seed.
        /// </summary>
        public static void AddBattleHookResult(this Player self, BattleType battleType, DData data)
        {
            var type = (int)battleType;
            self.Other.SetData(s_BattleHookResult.Get(type), data);
        }

        public static long GetBattleSeed(this Player self, BattleType battleType)
        {
            return self.Other.QueryLong(s_BattleSeed.Get((int)battleType), 0);
        }

        public static DData GetBattleTeam(this Player self, BattleType battleType)
        {
            return self.Other.QueryData(s_BattleTeam.Get((int)battleType));
        }

        public static DData GetBattleDb(this Player self, BattleType battleType)
        {
            return self.Other.QueryData(s_BattleDb.Get((int)battleType));
        }

        public static DData GetBattleEnemy(this Player self, BattleType battleType)
        {
            return self.Other.QueryData(s_BattleEnemy.Get((int)battleType));
        }

        public static DData GetBattleTeams(this Player self, BattleType battleType)
        {
            return self.Other.QueryData(s_BattleTeams.Get((int)battleType));
        }

        public static DData GetBattleFills(this Player self, BattleType battleType)
        {
            return self.Other.QueryData(s_BattleFills.Get((int)battleType));
        }

        public static List<bool> GetBattleTactics(this Player self, BattleType battleType)
        {
            return self.Other.QueryBooleanList(s_BattleTactics.Get((int)battleType));
        }

        /// <summary>
        /// True only when the stored hook value is above 0, which AddBattleHook sets and
        /// RemoveBattle clears.
        /// </summary>
        public static bool CheckBattleHook(this Player self, BattleType battleType)
        {
            var type = (int)battleType;
            return self.Other.QueryInt(s_BattleHook.Get(type), 0) > 0;
        }
        
        public static DData GetBattleHookResult(this Player self, BattleType battleType)
        {
            var type = (int)battleType;
            return self.Other.QueryData(s_BattleHookResult.Get(type));
        }

        public static void RemoveBattleTeams(this Player self, BattleType battleType)
        {
            self.Other.Remove(s_BattleTeams.Get((int)battleType));
        }

        /// <summary>
        /// Clears every per-type entry that the Add* methods write, so a later AddBattle starts
        /// from an empty record. Clearing missing keys is harmless to the flow here, so it can run
        /// at any stage of a battle.
        /// </summary>
        public static void RemoveBattle(this Player self, BattleType battleType)
        {
            var type = (int)battleType;
            self.Other.Remove(s_BattleSeed.Get(type));
            self.Other.Remove(s_BattleTeam.Get(type));
            self.Other.Remove(s_BattleEnemy.Get(type));
            self.Other.Remove(s_BattleTactics.Get(type));
            self.Other.Remove(s_BattleHook.Get(type));
            self.Other.Remove(s_BattleHookResult.Get(type));
            self.Other.Remove(s_BattleDb.Get(type));
            self.Other.Remove(s_BattleInherit.Get(type));
            self.Other.Remove(s_BattleTeams.Get(type));
            self.Other.Remove(s_BattleFills.Get(type));
            // SecretMap battles also keep two fixed-name entries that are not keyed by battle
            // type, so they are cleared here by name.
            switch (battleType)
            {
                case BattleType.SecretMap:
                    self.Other.Remove("SecretMapBattleTriggerPos");
                    self.Other.Remove("SecretMapBattleLayer");
                    break;
            }
        }

        /// <summary>
        /// Error path for battle handlers: it drops all stored state for the battle type first,
        /// then builds the error response, so a failed request leaves no partial battle behind.
        /// </summary>
        public static DData CommonError(this Player self, BattleType battleType, string msg)
        {
            RemoveBattle(self, battleType);
            return ResponseUtil.CommonError(msg);
        }

        /// <summary>
        /// Same clean-up as the message overload, but it returns the caller's own response data
        /// unchanged.
        /// </summary>
        public static DData CommonError(this Player self, BattleType battleType, DData data)
        {
            RemoveBattle(self, battleType);
            return data;
        }

        /// <summary>
        /// Writes the trigger time for one push type as a string field named by the player's Guid.
        /// The write is started and not awaited, so the caller continues before Redis confirms. It
        /// is skipped when CheckPushNotificationSave is false for the type.
        /// </summary>
        public static void SetNotification(this Player self, int type, int time)
        {
            if (!CheckPushNotificationSave(self, type))
            {
                return;
            }

            Redis.USER.SafeSetHashAsync(RedisConst.PUSH_KEY(PushNotificationKey, type), self.Guid, time.ToString()).Coroutine();
        }

        /// <summary>
        /// Like SetNotification, but an existing field is left as it is. The first scheduled time
        /// stays until RemoveNotification deletes it.
        /// </summary>
        public static void SetNotificationIfNotExists(this Player self, int type, int time)
        {
            if (!CheckPushNotificationSave(self, type))
            {
                return;
            }

            Redis.USER.SetHashIfNotExistsAsync(RedisConst.PUSH_KEY(PushNotificationKey, type), self.Guid, time.ToString()).Coroutine();
        }

        /// <summary>
        /// Removal is not gated by CheckPushNotificationSave, so a push type the player has
        /// switched off can still be cleared.
        /// </summary>
        public static void RemoveNotification(this Player self, int type)
        {
            Redis.USER.RemoveHashAsync(RedisConst.PUSH_KEY(PushNotificationKey, type), self.Guid).Coroutine();
        }

        /// <summary>
        /// Recomputes every push type in turn. UpdateLegionPush is async void, so its Redis write
        /// may happen after this method has returned.
        /// </summary>
        public static void UpdatePushNotification(this Player self)
        {
            self.UpdateExploreBonusPush();
            self.UpdateDiceMapPush();
            self.UpdateDiamondPush();
            self.UpdateFishingPush();
            self.UpdateLegionPush();
            self.UpdateLegionCupPush();
            self.UpdateZoneDanPush();
            self.UpdateRelic();
        }

        /// <summary>
        /// While unlock 5 is not set, the method returns without touching Redis, so any existing
        /// entry stays as it is.
        /// </summary>
        public static void UpdateExploreBonusPush(this Player self)
        {
            if (!self.IsUnlock(5))
            {
                return;
            }

            var check = self.CheckPushNotificationSave(9);
            if (check)
            {
                // (玩家当前探索上限 - 已经探索到的时间) + 当前时间 = 探索满次数对应的时间点
                var exploreMaxTime = self.GetExploreMaxTime();
                var balanceValue = self.ExploreInfo.BalanceValue;
                // Example: Now 10000, exploreMaxTime 3600 and BalanceValue 1000 give 10000 + 3600
                // - 1000 = 12600.
                var time = DateMgr.Game.Now + exploreMaxTime - balanceValue;
                self.SetNotification(9, time);
            }
            else
            {
                self.RemoveNotification(9);
            }
        }

        public static void UpdateDiceMapPush(this Player self)
        {
            if (!self.IsUnlock(119))
            {
                return;
            }

            var check = self.CheckPushNotificationSave(8);
            if (check)
            {
                // The scheduled time is midday of the current day, or the start of the next day
                // once that midday has passed.
                var hourOfDay = DateMgr.Game.GetHourOfDay();
                var dayStartTime = 0;
                // 中午刷新的次数叠加到=中午12点对应的时间戳
                if (hourOfDay > 12)
                {
                    // 如果睡过了点 则直接按照明天补骰子
                    dayStartTime = DateMgr.Game.GetDayStartTime() + 86400;
                }
                else
                {
                    // ( 0 点 ) + 12h 后 系统给予骰子 也有可能是明天
                    dayStartTime = DateMgr.Game.GetDayStartTime() + 43200;
                }
                self.SetNotification(8, dayStartTime);
            }
            else
            {
                self.RemoveNotification(8);
            }
        }

        public static void UpdateDiamondPush(this Player self)
        {
            if (!self.IsUnlock(97))
            {
                return;
            }

            var check = self.CheckPushNotificationSave(7);
            if (check)
            {
                // The stored value is 0 rather than a computed time, and
                // SetNotificationIfNotExists keeps any value already stored.
                self.SetNotificationIfNotExists(7, 0);
            }
            else
            {
                self.RemoveNotification(7);
            }
        }

        /// <summary>
        /// Every path that does not schedule a time reaches the removal at the end: the push is
        /// switched off, the level config is missing, or the computed time is not in the future.
        /// </summary>
        public static void UpdateFishingPush(this Player self)
        {
            if (!self.IsUnlock(146))
            {
                return;
            }

            var check = self.CheckPushNotificationSave(6);
            if (check)
            {
                //    (上限 - 持有交饵次数) * 推送间隔 + 当前时间戳 = 推送的时间
                var fishLevelConfig = FishLevelConfigCategory.Instance.Get(self.FishingInfo.FishingLevel);
                if (fishLevelConfig != null)
                {
                    var maxCount = fishLevelConfig.BaitCount;
                    // 背包道具没有交饵 则时间不需要做偏移
                    var hasBait = (long)self.GetItemNum(1282);
                    // Each missing bait below the level's BaitCount adds 7200 to BalanceTime.
                    // Example: BalanceTime 1000, BaitCount 5 and 2 bait held give 1000 + 3 * 7200
                    // = 22600. If the player holds at least BaitCount, the time is BalanceTime or
                    // earlier.
                    var time = self.FishingInfo.BalanceTime + (maxCount - hasBait) * 7200L;
                    if (time > DateMgr.Game.Now)
                    {
                        self.SetNotification(6, Convert.ToInt32(time));
                        return;
                    }
                }
            }
            self.RemoveNotification(6);
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it, and an exception thrown after the await
        /// does not come back to the caller.
        /// </summary>
        public static async void UpdateLegionPush(this Player self)
        {
            // Returns early, without clearing, when unlock 64 is missing or unlock 89 is already
            // set.
            if (!self.IsUnlock(64) || self.IsUnlock(89))
            {
                return;
            }

            var check = self.CheckPushNotificationSave(5);
            // The legion is looked up only when pushes are on, the player has joined a legion and
            // LegionWarComponentSystem.IsValid accepts the legion war component; a null result
            // falls through to removal.
            if (check && self.Legion.IsJoin && LegionWarComponentSystem.IsValid(SingleComponent<LegionWarComponent>.Instance))
            {
                var legion = await LegionSystem.GetZoneLegionAsync(SingleComponent<LegionComponent>.Instance, self.Legion.Guid);
                if (legion != null)
                {
                    self.SetNotificationIfNotExists(5, 0);
                    return;
                }
            }
            self.RemoveNotification(5);
        }

        public static void UpdateLegionCupPush(this Player self)
        {
            if (!self.IsUnlock(142))
            {
                return;
            }

            var check = self.CheckPushNotificationSave(4);
            // The push is kept only once the game time has reached a fixed offset after
            // App.OpenDayTime; before that it is removed.
            if (check && self.Legion.IsJoin && DateMgr.Game.Now >= App.OpenDayTime + 777600)
            {
                self.SetNotificationIfNotExists(4, 0);
            }
            else
            {
                self.RemoveNotification(4);
            }
        }

        public static void UpdateZoneDanPush(this Player self)
        {
            if (!self.IsUnlock(103))
            {
                return;
            }

            var check = self.CheckPushNotificationSave(3);
            if (check)
            {
                // Even with pushes on, the entry is removed when ZoneCup.CanJoin is false, so it
                // exists only while the role can join.
                if (self.Role.ZoneCup.CanJoin)
                {
                    self.SetNotificationIfNotExists(3, 0);
                }
                else {
                    self.RemoveNotification(3);
                }
            }
            else
            {
                self.RemoveNotification(3);
            }
        }    

        /// <summary>
        /// Schedules one push for the relic that will next reach its first consume threshold. With
        /// no relics the method returns without clearing any existing entry.
        /// </summary>
        public static void UpdateRelic(this Player self)
        {
            if (self.Relics.Count <= 0)
            {
                return;
            }
            var max = long.MaxValue;
            var now = DateMgr.Game.Now;
            foreach (RelicEns relic in self.Relics.Values)
            {
                var config = relic.GetLevelConfig();
                // Only relics whose energy is below GetConsume(0) take part; relics already at or
                // above it add no time.
                if (relic.Energy < config.GetConsume(0))
                {
                    // The countdown starts from BalanceTime, or from now when BalanceTime is 0 or
                    // less. Example: energy 3, consume 5, Period 600 and BalanceTime 1000 give
                    // 1000 + 2 * 600 = 2200; the smallest such time across relics is kept.
                    var time = (relic.BalanceTime > 0 ? relic.BalanceTime : now) + (config.GetConsume(0) - relic.Energy) * config.Period;
                    if (time < max)
                    {
                        max = time;
                    }
                }
            }
            // max stays at long.MaxValue when no relic is below its threshold, and that case
            // clears the push.
            if (max > 0 && max < long.MaxValue)
            {
                self.SetNotification(2, Convert.ToInt32(max));
            }
            else
            {
                self.RemoveNotification(2);
            }
        }

        /// <summary>
        /// Negates BitsHelper.CheckBit on the profile's PushNotificationSave for this push type.
        /// Every Set path and every Update* method schedules only when this returns true.
        /// </summary>
        public static bool CheckPushNotificationSave(this Player self, int type)
        {
            return !BitsHelper.CheckBit(self.Profile.PushNotificationSave, type);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Revise(this Player self)
        {
            self.Role.Revise();
        }

        static void Revise(this Role self)
        {
            
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Repair(this Player self)
        {
            self.Role.Repair();
        }

        /// <summary>
        /// Exceptions from RepairRenmeDor.Execute are logged and swallowed, so Repair never throws
        /// to its caller.
        /// </summary>
        public static void Repair(this Role self)
        {
            try
            {
                RepairRenmeDor.Execute(self);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Starts the Player overload without awaiting it, so the caller continues before async
        /// unlock steps such as the ladder load finish.
        /// </summary>
        public static void DoUnlock(this Role self, int unlockKind)
        {
            DoUnlock(self.Player, unlockKind).Coroutine();
        }

        /// <summary>
        /// Applies one unlock and its one-time side effects. The id is first mapped through
        /// GetChannelUnlockKind, and every later check, config lookup and switch case uses the
        /// mapped id. Unknown ids are logged, disabled configs are skipped silently, and ids that
        /// are already unlocked do nothing, so the side effects run at most once per id.
        /// </summary>
        public static async ETTask DoUnlock(this Player self, int unlockKind, bool isDebug = false)
        {
            unlockKind = UnlockKind.GetChannelUnlockKind(unlockKind);
            var config = SingleComponent<UnlockHelper>.Instance.GetConfig(unlockKind);
            if (config == null)
            {
                Log.Error($"尝试解锁不存在配置的功能: {unlockKind}，请检查配置");
                return;
            }

            if (config.Disable)
            {
                // 预解锁屏蔽
                return;
            }

            if (!self.IsUnlock(unlockKind))
            {
                // The unlock is recorded before the side effects run, so the recursive DoUnlock
                // calls below, and the IsUnlock checks inside the side effects, already see it as
                // unlocked.
                self.SetUnlock(unlockKind);

                switch (unlockKind)
                {
                    case 1:
                        self.Lodes.TryUnlockLode();
                        self.Profile.LodeBossType = 3;
                        // Adding 3600 * 24 before taking the day start sets the boss time to the
                        // start of the next day.
                        self.Profile.LodeBossTime = DateMgr.Game.GetDayStartTime(DateMgr.Game.Now + 3600 * 24);
                        break;
                    case 5:
                        self.Role.Explore.Refresh(RoleSystem.CreateExploreDBase());
                        break;
                    case 6:
                        self.Role.ShapeContainer.AddShape(100);
                        self.Role.CultivateData.RefreshShapesAttr();
                        self.Role.CultivateData.RefreshShapeFetter();
                        self.AddExtraMessage(ExtraMessageID.ShapeRefresh);
                        break;
                    case 16:
                        // The team copy happens before the ladder is loaded and awaited, so the
                        // ladder load sees the copied Rank team.
                        self.Role.Teams.CopyFromPve(TeamType.Rank);
                        await RoleSystem.LoadLadder(self);
                        break;
                    case 13:
                        self.RewardBoard.GenerateTasks(true);
                        break;
                    case 23:
                        self.Role.Profile.SetTactics(0, true);
                        self.AddExtraMessage(ExtraMessageID.ShapeRefresh);
                        break;
                    case UnlockKind.Resonance:
                        self.Role.RefreshResonateLevel();
                        // Flags unit slots 0 and 1 before deciding whether ResonanceMax can also
                        // be unlocked.
                        for (var i = 0; i < 2; i++)
                        {
                            self.Role.ResonanceInfo.SetUnitSlotFlag(i);
                        }
                        var unlockResonanceMax = SingleComponent<UnlockHelper>.Instance.GetConfig(UnlockKind.ResonanceMax);
                        // Chains into ResonanceMax only when that unlock is enabled, not yet set,
                        // and CanUnlockResonanceMax accepts its UnlockValue. The holy resonance
                        // refresh runs after this await, so it sees the result.
                        if (!unlockResonanceMax.Disable && !self.IsUnlockResonanceMax() && self.UnitContainer.CanUnlockResonanceMax(unlockResonanceMax.UnlockValue))
                        {
                            await self.DoUnlock(UnlockKind.ResonanceMax);
                        }
                        self.Role.ResonanceInfo.RefreshHolyResonance();
                        break;
                    case UnlockKind.ResonanceMax:
                        self.Role.ResonanceInfo.UnlockResonanceMax();
                        self.Role.ResonanceInfo.RefreshLevelLimit();
                        break;
                    case 38:
                        self.SetRecord(RoleRecord.Summon, true);
                        break;
                    case 97:
                        self.DiamondAdventure.SetTaskValue(5, 1);
                        self.DiamondAdventure.UpdateDaily();
                        break;
                    case 73:
                        self.GiveBonus(1043, 1, "解锁", 1, 0);
                        break;
                    case 103:
                        SingleComponent<CupMatchComponent>.Instance.TryJoinZoneDan(self.Role);
                        SingleComponent<CupMatchComponent>.Instance.Sync(self.Role, false);
                        break;
                    case 51:
                        self.Profile.SetRaceBattleNum();
                        break;
                    case 11:
                    case 12:
                        SingleComponent<RankComponent>.Instance.TryUnlock(self.Role, unlockKind);
                        break;
                    case 117:
                        foreach (var config2 in HomeGuardHeroConfigCategory.Instance.Values)
                        {
                            if (config2.IsStar)
                            {
                                // AddSpecialUnit fills id through the ref parameter, and GetUnit
                                // then finds the new unit; its level is forced to 1 only when it
                                // is a pet.
                                var id = 0L;
                                self.AddSpecialUnit(ref id, config2.Unit, "家园守卫", (int)UnitType.Pet, 1, 3);
                                var unit = self.GetUnit(id);
                                if (unit != null && unit.Type == (int)UnitType.Pet)
                                {
                                    unit.Level = 1;
                                }
                            }
                        }
                        break;
                    case 119:
                        self.GiveBonus(1139, 20, "解锁", 1, 0);
                        // tomorrowStart holds todayStart + 43200, so BalanceTime becomes that
                        // midday mark once it has passed, and otherwise the start of today.
                        // Example: with todayStart 0, Now 50000 gives 43200 and Now 30000 gives 0.
                        var todayStart = DateMgr.Game.GetDayStartTime();
                        var tomorrowStart = todayStart + 43200;
                        self.DiceMapInfo.BalanceTime = DateMgr.Game.Now >= tomorrowStart ? tomorrowStart : todayStart;
                        self.DiceMapNodeContainer.ResetLevelUp(self.DiceMapInfo.Level);
                        Api.Zone.PostDefaultZone(PlayerRankListType.DiceMap, new DData("player", self.Guid, "score", self.DiceMapInfo.Level));
                        break;
                    case 116:
                        // The lode is unlocked here only when unlock 1 is already set; otherwise
                        // this unlock has no side effect.
                        if (!self.IsUnlock(1))
                        {
                            break;
                        }
                        self.Lodes.TryUnlockLode();
                        break;
                    case 120:
                        self.TrialTowerInfo.AllLevel = 100; //解锁全体层数
                        self.TrialTowerInfo.SingleLevel = 100; //解锁单挑层数
                        // The team is created only when it is missing, so a role that already has
                        // a TowerCountersign team keeps it.
                        if (!self.Role.ExistTeam(TeamType.TowerCountersign))
                        {
                            self.Role.Teams.Create(TeamType.TowerCountersign);
                        }
                        break;
                    case 43:
                        await SingleComponent<ChargeComponent>.Instance.RebateAsync(self.Role);
                        break;
                    case 52:
                        self.Role.GiveReservationBonus();
                        break;
                    case 132:
                        var activity = self.Role.GetActivity(37);
                        if (activity != null)
                        {
                            activity.BalanceTime = DateMgr.Game.GetDayStartTime();
                        }
                        self.GloryJourneyInfo.ResetTimes = 1;
                        break;
                    case 164:
                        self.Role.GiveBonus(1464, 200, "解锁", 1, 0);
                        break;
                    case 156:
                        self.Role.ResonanceInfo.RefreshHolyResonance();
                        break;
                    case 148:
                        self.ChallengeDungeonInfo.ResetDailyState();
                        break;
                    case 134:
                        self.Profile.OnlineRewardStartTime = DateMgr.Game.Now;
                        break;
                    case 144:
                        RefreshReinforcementsSlotUnlock(self);
                        break;
                    case 146:
                        // BalanceTime is set and item 1282 is granted before UpdateFishingPush
                        // runs, so the first fishing push is computed from the new balance time
                        // and the bait just given.
                        self.FishingInfo.BalanceTime = DateMgr.Game.Now;
                        if (VER.EnableFishJunk)
                        {
                            self.FishingInfo.JunkGuideProgress = 1;
                            self.FishingInfo.ConsecutiveJunkCount = 0;
                        }
                        self.GiveBonus(1282, 10, "解锁", 1, 0);
                        self.UpdateFishingPush();
                        break;
                    case 150:
                        self.Role.Teams.CopyFromPve(TeamType.HolyVault, true);
                        self.Role.HolyVaultInfo.UnlockTime = DateMgr.Game.GetDayStartTime();
                        break;
                    case 147:
                        self.Role.GiveBonus(1180, 200, "解锁", 1, 0);
                        self.Role.GiveBonus(1181, 50, "解锁", 1, 0);
                        self.Role.GiveBonus(1182, 5, "解锁", 1, 0);
                        break;
                    case 157:
                        // Shops 26, 28, 29 and 30 are refreshed only when the role already has
                        // that shop; a missing shop is skipped without error.
                        if (self.Role.GetShop(26) != null)
                        {
                            SingleComponent<ShopComponent>.Instance.SHOP_REFRESH(self.Role, new DData("id", 26), true);
                        }
                        break;
                    case 172:
                        if (self.Role.GetShop(30) != null)
                        {
                            SingleComponent<ShopComponent>.Instance.SHOP_REFRESH(self.Role, new DData("id", 30), true);
                        }
                        break;
                    case 159:
                        var activity2 = self.Role.GetActivity(50);
                        if (activity2 != null)
                        {
                            activity2.BalanceTime = DateMgr.Game.GetDayStartTime();
                        }
                        break;
                    case 155:
                        var playShop = self.Shops.Get(25);
                        if (playShop != null)
                        {
                            playShop.RefreshShopGood();
                        }
                        break;
                    case 160:
                        // The counters are cleared before QuickTeam and UpdateDaily run.
                        self.JobTrialInfo.BattleCount = 0;
                        self.JobTrialInfo.RefreshTime = 0;
                        self.JobTrialInfo.QuickTeam();
                        self.JobTrialInfo.UpdateDaily();
                        break;
                    case 162:
                        var nodeKey = OriginAltarMapConfigCategory.Instance.GetMapNodeKey(1, 11);
                        self.Role.OriginAltarInfo.SetNode(nodeKey, true);
                        break;
                    case 165:
                        if (self.Role.GetShop(28) != null)
                        {
                            SingleComponent<ShopComponent>.Instance.SHOP_REFRESH(self.Role, new DData("id", 28), true);
                        }
                        if (self.Role.GetShop(29) != null)
                        {
                            SingleComponent<ShopComponent>.Instance.SHOP_REFRESH(self.Role, new DData("id", 29), true);
                        }
                        break;
                }

                // Runs for every newly unlocked id, after its switch case has finished.
                ShopsConfigCategory.Instance.TryUnlock(self.Role, unlockKind);

                var mainPlace = SubBuildingConfigCategory.Instance.GetMainPlace(unlockKind);
                // A main place found for this id is unlocked recursively with the same isDebug
                // value; a result of 0 or less means there is nothing more to unlock.
                if (mainPlace > 0)
                {
                    await self.DoUnlock(mainPlace, isDebug);
                }
            }
        }

        /// <summary>
        /// Posts a personal welcome mail with the s_ReservationBonus attachment to the role's Guid.
        /// </summary>
        static void GiveReservationBonus(this Role self)
        {
            MailComponentSystem.Post(Mail.Personal.Create(Mail_Welcome_Title, Mai_Welcome_Content).SetAttach(s_ReservationBonus, "预约礼包"), self.Guid);
        }

        /// <summary>
        /// This method and the short ones after it hand the call to the same-named Role member and
        /// add no logic of their own.
        /// </summary>
        public static RandomX GetRandom(this Player self, long seed)
        {
            return self.Role.GetRandom(seed);
        }

        public static RandomX GetDailyRandom(this Player self, long seed = 0)
        {
            return self.Role.GetDailyRandom(seed);
        }

        public static bool CheckCost(this Player self, int itemId, int value)
        {
            return self.Role.CheckCost(itemId, value);
        }

        public static bool CheckGold(this Player self, int value)
        {
            return self.Role.CheckGold(value);
        }

        public static bool CheckUnitExp(this Player self, int value)
        {
            return self.Role.CheckUnitExp(value);
        }
        public static bool CheckDiamond(this Player self, int value)
        {
            return self.Role.CheckDiamond(value);
        }

        public static bool IsUnlock(this Player self, int id)
        {
            return self.Role.IsUnlock(id);
        }

        public static bool IsSlotUnlock(this Player self, int slot)
        {
            return self.Role.IsSlotUnlock(slot);
        }
        /// <summary>
        /// Counts unlocked slots in two fixed ranges, 101 to 106 and 201 to 202, so the result is
        /// between 0 and 8. Example: slots 101 to 104 and 201 unlocked give 5.
        /// </summary>
        public static int GetHeroSlotCount(this Player self)
        {
            int count = 0;
            for (int slot = 101; slot <= 106; slot++)
            {
                if (self.IsSlotUnlock(slot))
                    count++;
            }
            for (int slot = 201; slot <= 202; slot++)
            {
                if (self.IsSlotUnlock(slot))
                    count++;
            }
            return count;
        }
        public static bool IsExercise(this Player self, int id)
        {
            return self.Role.IsExercise(id);
        }

        public static void GetExerciseReceive(this Player self, ExerciseRewardConfig config, ref int prog, ref int need)
        {
            self.Role.GetExerciseRecive(config, ref prog, ref need);
        }

        public static bool IsExerciseReward(this Player self, int id)
        {
            return self.Role.IsExerciseReward(id);
        }
        
        public static bool IsUnlockResonance(this Player self)
        {
            return self.IsUnlock(UnlockKind.Resonance);
        }
        public static bool IsUnlockResonanceMax(this Player self)
        {
            return self.IsUnlock(UnlockKind.ResonanceMax);
        }
        public static bool IsUnlockResonanceHoly(this Player self)
        {
            return self.IsUnlock(UnlockKind.ResonanceHoly);
        }

        public static bool IsInMonthCard(this Player self, long time = 0)
        {
            return self.Role.IsInMonthCard(time);
        }

        public static bool IsInSeasonCard(this Player self, long time = 0)
        {
            return self.Role.IsInSeasonCard(time);
        }

        public static bool IsInAdsPrivilege(this Player self, long time = 0)
        {
            return self.Role.IsInAdsPrivilege(time);
        }

        /// <summary>
        /// A negative level, which is the default, means the castle's current level is used.
        /// </summary>
        public static void RefreshNextExp(this Player self, int level = -1)
        {
            if (level < 0)
            {
                level = self.Castle.Level;
            }
            self.NextExp = SingleComponent<PlayerHelper>.Instance.GetPlayerExp(level);
        }
        
        public static int GetTotalDrawNum(this Role self)
        {
            // Example: a Draw10 record of 3 and a Draw5 record of 2 give 3 + 2 * 10 = 23.
            var num = self.GetRecord(RoleRecord.Draw10);
            num += self.GetRecord(RoleRecord.Draw5) * 10;
            return num;
        }
        
        /// <summary>
        /// Returns null when the pool for these arguments is null or has no entry for quality.
        /// </summary>
        public static List<int> GetDrawPool(bool isUnlockLeader, int quality, UnitRace race = UnitRace.None)
        {
            var data = GetDrawPool(isUnlockLeader, race);
            if (data != null && data.TryGetValue(quality, out var configIds))
            {
                return configIds;
            }
            return null;
        }

        public static Dictionary<int, List<int>> GetDrawPool(bool isUnlockLeader, UnitRace race = UnitRace.None)
        {
            // Without a race, one of the DrawHelper's own pool dictionaries is returned, chosen by
            // isUnlockLeader.
            if (race == UnitRace.None)
            {
                return isUnlockLeader ? SingleComponent<DrawHelper>.Instance.Configs : SingleComponent<DrawHelper>.Instance.GuardConfigs;
            }
            // With a race, a new dictionary is built for each call from the race's config set,
            // which is chosen by isUnlockLeader and indexed by the race's integer value.
            var data = new Dictionary<int, List<int>>();
            var configs = isUnlockLeader ? SingleComponent<DrawHelper>.Instance.RaceConfigs : SingleComponent<DrawHelper>.Instance.RaceGuardConfigs;
            AddRaceDrawPool(data, configs[(int)race]);
            return data;
        }
    }
}
