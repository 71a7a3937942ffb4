/*
 * Runs idle ("hook") battles for a HookBattleEns entry, from starting or resuming a run through
 * simulation, a real-time wait, and settling rewards. StartHookBattle either replays a stored
 * result through ContinueCacheHookBattle or launches ContinueHookBattle, which sets Flag 2 and
 * Hanging and then dispatches by battle type to a Process* method. Each Process* method calls
 * CheckAndWaitBattle, which queries the simulation, waits out the remaining battle time scaled by
 * fight speed, and then queues a Do* method on the role's action queue through
 * PlayerComponent.SendAction. The Do* methods re-check the entry, record logs, balance rewards and
 * mark it settled with Flag 3. The static ActiveHookBattles map and seed/level matching protect
 * Normal and Tower runs from acting on an entry that was cleared or restarted while awaiting.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public static class HookBattleEnsExtension
    {
        /// <summary>
        /// Holds the seed that currently owns a running Normal or Tower simulation, keyed by the
        /// entity instance. The map is static, so it is shared by every role in the process.
        /// StartHookBattle treats a matching seed as proof that a run is live. ContinueHookBattle
        /// removes the entry only while the seed still matches, so a newer claim on the same entity
        /// survives.
        /// </summary>
        private static readonly Dictionary<HookBattleEns, long> ActiveHookBattles =
                new Dictionary<HookBattleEns, long>();

        /// <summary>
        /// Only Normal and Tower get the claim, seed-match and reset-on-failure handling. Other
        /// types skip those checks, and their exceptions are rethrown.
        /// </summary>
        private static bool IsGuardedHookBattle(BattleType type)
        {
                return type == BattleType.Normal || type == BattleType.Tower;
        }

        /// <summary>
        /// True only for a non-null, unfinished entry whose level and seed both still equal the
        /// snapshot. A missing OtherData or seed key reads as 0. After each await this detects that
        /// the entry was cleared or restarted.
        /// </summary>
        private static bool MatchesHookBattle(HookBattleEns battle, long seed, int level)
        {
                return battle is { IsFinish: false }
                       && battle.Level == level
                       && (battle.OtherData?.QueryLong("seed", 0L) ?? 0L) == seed;
        }

        public static async ETTask StartHookBattle(this HookBattleEns self, BattleState state, int battleLv, TeamType teamType, DData bonus, DData OtherData
            , DData tempTeam = null)
        {
            // The state, level, bonus, other data and team are written before any early return, so
            // even a settled entry ends up holding the given values.
            self.State = (int)state;
            self.RefreshHookBattle(battleLv, bonus, OtherData);
            self.Team = self.Domain.Player.GetTeamDb(teamType);

            // Any state at or after LoseOver in the enum order counts as settled. The entry gets
            // Flag 3 and no simulation starts.
            if (state >= BattleState.LoseOver)
            {
                self.Flag = 3;
                return;
            }

            var type = (BattleType)self.Type;
            var seed = self.OtherData?.QueryLong("seed", 0L) ?? 0L;
            var cacheResult = self.Domain.Player.GetBattleHookResult(type);
            // A cached result counts only if its logDb seed equals this entry's seed. A missing
            // cache gives null, and null never equals a long, so it yields false.
            var hasLocalCache = cacheResult?.QueryData("logDb")?.QueryLong("seed", 0L) == seed;
            var claimed = ActiveHookBattles.TryGetValue(self, out var claimSeed) && claimSeed == seed;
            // For other types, the player's hook mark alone resumes from cache. Normal and Tower
            // also need a live claim or a cached result with the same seed. Without either, a
            // leftover hook mark falls through to a fresh simulation.
            if (self.Domain.Player.CheckBattleHook(type)
                && (!IsGuardedHookBattle(type) || claimed || hasLocalCache))
            {
                self.Flag = 2;
                if (IsGuardedHookBattle(type))
                {
                    // Setting Hanging makes any further ContinueHookBattle call return early while
                    // the claimed run or the cached replay finishes.
                    self.State = (int)BattleState.Hanging;
                }
                // 有缓存的挂机战斗
                self.ContinueCacheHookBattle(type);
                return;
            }

            // The multiplier is looked up by the profile's FightSpeed index. ProcessBattleDelay
            // later clamps it to the range 1 to 3.
            var scale = CommonConfig.GameTimeScale[self.Domain.Profile.FightSpeed];

            // The run is started with Coroutine and not awaited, so StartHookBattle returns before
            // the simulation ends.
            self.ContinueHookBattle(scale, false, tempTeam).Coroutine();
        }

        public static async ETTask FinishHookBattle(this HookBattleEns self)
        {
            if (self.IsFinish)
                return;

            // Scale 0 with force-finish skips the real-time wait in CheckAndWaitBattle, so the
            // result settles as soon as the query returns. ContinueHookBattle's own state guards
            // still apply.
            await self.ContinueHookBattle(0, true);
        }

        /// <summary>
        /// 继续挂机战斗
        /// </summary>
        /// <param name="self"></param>
        /// <param name="scale"></param>
        /// <param name="isForceFinish"></param>
        /// <returns></returns>
        public static async ETTask<DData> ContinueHookBattle(this HookBattleEns self, float scale, bool isForceFinish = false, DData tempTeam = null)
        {
            // All three early exits (LoseOver, Hanging, already finished) return a success
            // response without touching the entry.
            var state = (BattleState)self.State;
            if (state == BattleState.LoseOver)
            {
                Log.Error($"挂机战斗已经失败，但是请求结算，请检查：{self.Type}");
                return await ResponseUtil.SuccessTask();
            }

            if (state == BattleState.Hanging)
                return await ResponseUtil.SuccessTask();

            if (self.IsFinish)
            {
                // 已经是完成状态了，可能是中途领取了
                return await ResponseUtil.SuccessTask();
            }

            var battleType = (BattleType)self.Type;
            // Marking the hook, Flag 2 and Hanging happens before the first await. A second call
            // arriving meanwhile therefore sees Hanging and returns.
            self.Domain.Player.AddBattleHook(battleType);
            self.Flag = 2;
            self.State = (int)BattleState.Hanging;

             var battleLv = self.Level;
             var seed = self.OtherData?.QueryLong("seed", 0L) ?? 0L;
             var guarded = IsGuardedHookBattle(battleType);

             // Claims the entry with the current seed, so StartHookBattle can recognise this run
             // as live.
             if (guarded)
                 ActiveHookBattles[self] = seed;

             try
             {
                  switch (battleType)
                 {
                     case BattleType.Normal:
                         self.Team = self.Domain.Player.GetTeamDb(TeamType.Normal);
                         await self.ProcessNormalBattle(TeamType.Normal, scale, isForceFinish);
                          break;
                     case BattleType.Tower:
                         self.Team = self.Domain.Player.GetTeamDb(TeamType.Normal);
                         await self.ProcessTowerBattle(TeamType.Normal, scale, isForceFinish);
                          break;
                     case BattleType.TrialTowerSingle:
                         // A team passed by the caller (from a previous wave's restart) takes
                         // priority over the player's stored team. Either way, the wave team comes
                         // from OtherData's PvpMyWave and Shape, so OtherData must be present
                         // here.
                         if (tempTeam == null)
                         {
                             tempTeam = self.Domain.Player.GetTeamDb(TeamType.TrialTowerSingle);
                         }
                         self.Team = tempTeam.GetTrialTowerSingleTeamDb(self.OtherData.QueryInt("PvpMyWave", 0), self.OtherData.QueryInt("Shape", 0));
                         await self.ProcessTrialTowerBattle(TeamType.TrialTowerSingle, battleType, scale, isForceFinish);
                          break;
                     case BattleType.TrialTowerAll:
                         if (tempTeam == null)
                         {
                             tempTeam = self.Domain.Player.GetTeamDb(TeamType.TrialTower);
                         }
                         self.Team = tempTeam;
                         await self.ProcessTrialTowerBattle(TeamType.TrialTower, battleType, scale, isForceFinish);
                          break;
                     // Types not listed here, RaceTower included, log and return a success
                     // response. The finally block still runs.
                     default:
                         Log.Error($"该战斗类型不支持挂机战斗，请检查：{self.Type}");
                         return await ResponseUtil.SuccessTask();
                 }
             }
             catch (Exception e)
             {
                 // Only Normal and Tower failures are absorbed. They are logged with seed and
                 // level, and the entry is reset.
                 if (!guarded)
                     throw;

                 Log.Error($"挂机战斗演算失败：{battleType}, seed={seed}, level={battleLv}, {e}");
                 self.ResetFailedHookBattle(battleType, seed, battleLv);
             }
             finally
             {
                 // The claim is released only if it still holds this run's seed, so a newer run's
                 // claim is left in place.
                 if (guarded
                     && ActiveHookBattles.TryGetValue(self, out var claimSeed)
                     && claimSeed == seed)
                 {
                     ActiveHookBattles.Remove(self);
                 }
             }

            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Queues the reset on the role's action queue and re-reads the entry by Index there. It
        /// clears the entry, drops the hook mark and notifies the client only if the entry still
        /// matches seed and level and has Flag 2. Otherwise, such as when a newer run replaced it,
        /// nothing happens.
        /// </summary>
        private static void ResetFailedHookBattle(this HookBattleEns self, BattleType type, long seed, int level)
        {
            var index = self.Index;
            SingleComponent<PlayerComponent>.Instance.SendAction(self.Domain.Guid, async role =>
            {
                var current = role.HookBattles.Get(index);
                if (MatchesHookBattle(current, seed, level) && current.Flag == 2)
                {
                    current.Clear();
                    role.Player.RemoveBattle(type);
                    role.Player.AddExtraMessage(ExtraMessage.HookBattleListUpdata, type);
                }
            }, nameof(ResetFailedHookBattle));
        }

        /// <summary>
        /// 继续挂机战斗（缓存）
        /// ioc 如果玩家卡死后关闭，直接把缓存的战斗结果上传
        /// </summary>
        /// <param name="self"></param>
        /// <param name="battleType"></param>
        public static void ContinueCacheHookBattle(this HookBattleEns self, BattleType battleType)
        {
            // Nothing happens when no result is stored. Index, seed and level are captured now
            // because the queued lambdas run later, after this method may already have cleared the
            // entry.
            var temp = self.Domain.Player.GetBattleHookResult(battleType);
            if (temp != null)
            {
                var index = self.Index;
                var seed = self.OtherData?.QueryLong("seed", 0L) ?? 0L;
                var level = self.Level;
                switch (battleType)
                {
                    case BattleType.Normal:
                        // Normal and Tower return without clearing. Their Do* methods check that
                        // the entry still has Flag 2 and the same seed and level, then remove the
                        // hook mark themselves.
                        SingleComponent<PlayerComponent>.Instance.SendAction(self.Domain.Guid, r => DoNormalBattle(r, index, temp, seed, level), nameof(ContinueCacheHookBattle));
                        return;
                    case BattleType.Tower:
                        SingleComponent<PlayerComponent>.Instance.SendAction(self.Domain.Guid, r => DoTowerBattle(r, index, temp, seed, level), nameof(ContinueCacheHookBattle));
                        return;
                    case BattleType.RaceTower:
                        // The level packs race and stage; for example, Level 30012 gives race 3.
                        var race = self.Level / 10000;
                        SingleComponent<PlayerComponent>.Instance.SendAction(self.Domain.Guid, r => DoRaceTowerBattle(r, index, temp, race), nameof(ContinueCacheHookBattle));
                        break;
                    case BattleType.TrialTowerSingle:
                    case BattleType.TrialTowerAll:
                        var caceheTrailTower = temp.QueryData("logDb")?.QueryData("trialTower");
                        var caceheWave = caceheTrailTower?.QueryInt("PvpEnmeyWave", 0) ?? 0;
                        var OtherWave = self.OtherData.QueryInt("PvpEnmeyWave", 0);
                        // A wave mismatch between cache and entry is only logged, and the stored
                        // result is still applied.
                        if (OtherWave != caceheWave)
                        {
                            Log.Info("试炼塔切出后放回的数据不同步{}");
                        }
                        var tempLevel = self.Level;
                        SingleComponent<PlayerComponent>.Instance.SendAction(self.Domain.Guid, r => DoTrialTowerBattle(r, index, temp, battleType, tempLevel), nameof(ProcessTrialTowerBattle));
                        break;
                }
                // Only the RaceTower and trial tower branches reach here. They drop the hook mark
                // and clear the entry right away, before the queued Do* method runs.
                self.Domain.Player.RemoveBattle(battleType);
                self.Clear();
            }
        }

        /// <summary>
        /// BeginTime is stamped only when the current Level is 0, so refreshing an entry that
        /// already has a level keeps its start time. ProcessBattleDelay measures the remaining wait
        /// from that start time.
        /// </summary>
        public static void RefreshHookBattle(this HookBattleEns self, int level, DData bonus, DData other)
        {
            if (self.Level == 0)
                self.BeginTime = DateMgr.Game.Now;
            self.Level = level;
            self.Bonus = bonus;
            self.OtherData = other;
        }

        #region Normal

        public static async ETTask ProcessNormalBattle(this HookBattleEns self, TeamType teamType, float scale, bool isForceFinish = false)
        {
            // Seed and level are taken before the await so DoNormalBattle can check that the entry
            // is still the same run.
            var seed = self.OtherData?.QueryLong("seed", 0L) ?? 0L;
            var level = self.Level;
            var temp = await CheckAndWaitBattle(self, teamType, scale, isForceFinish);
            if (temp == null)
                return;
            // A BeginTime of 0 or less means the entry was reset during the wait, so the result is
            // dropped.
            if (self.BeginTime <= 0)
                return;

            var index = self.Index;

            SingleComponent<PlayerComponent>.Instance.SendAction(self.Domain.Guid, r => DoNormalBattle(r, index, temp, seed, level), nameof(ProcessNormalBattle));
        }

        private static async ETTask DoNormalBattle(Role role, string index, DData temp, long seed, int level)
        {
            var resultDb = temp.QueryData("resultDb");
            var hookBattle = role.HookBattles.Get(index);
            // The result applies only if the entry still matches seed and level, has a start time
            // and Flag 2, and the result log carries the same seed.
            if (!MatchesHookBattle(hookBattle, seed, level) || hookBattle.BeginTime <= 0 || hookBattle.Flag != 2
                || temp.QueryData("logDb")?.QueryLong("seed", 0L) != seed)
                return;

            // The entry's level must equal the profile's current chapter and stage total. A result
            // for a stage the player has since moved past is ignored.
            if (SingleComponent<LevelHelper>.Instance.GetTotalLevelCount(role.Profile.BattleChapter, role.Profile.BattleLevel) != level)
                return;

            var state = resultDb.QueryEnum<BattleState>("state");
            var isWin = state == BattleState.WinOver;
            var enemyDieNum = resultDb.QueryInt("enemyDieNum", 0);
            var chapter = role.Profile.BattleChapter;
            //挂机成功的时候记录战斗记录
            hookBattle.ProcessBattleRecord("p4", isWin, chapter, role.Profile.BattleLevel, TeamType.Normal, temp);
            await CMD_BALANCE_GAME.BalanceBattle(role.Player, isWin, chapter, role.Profile.BattleLevel, enemyDieNum);
            // The total is recomputed after BalanceBattle, so the entry stores whatever chapter
            // and stage the profile holds after balancing. The seed is kept in its OtherData.
            var totalLevel = SingleComponent<LevelHelper>.Instance.GetTotalLevelCount(role.Profile.BattleChapter, role.Profile.BattleLevel);
            hookBattle.ProcessFinishBattle(totalLevel, isWin, new DData("seed", seed));
            role.Player.AddExtraMessage(ExtraMessage.HookBattleListUpdata, BattleType.Normal);
            role.Player.RemoveBattle(BattleType.Normal);
        }

        #endregion

        #region Tower

        private static async ETTask ProcessTowerBattle(this HookBattleEns self, TeamType teamType, float scale, bool isForceFinish = false)
        {
            var seed = self.OtherData?.QueryLong("seed", 0L) ?? 0L;
            var level = self.Level;
            var temp = await CheckAndWaitBattle(self, teamType, scale, isForceFinish);
            if (temp == null)
                return;
            if (self.BeginTime <= 0)
                return;

            var index = self.Index;
            SingleComponent<PlayerComponent>.Instance.SendAction(self.Domain.Guid, r => DoTowerBattle(r, index, temp, seed, level), nameof(ProcessTowerBattle));
        }

        private static async ETTask DoTowerBattle(Role role, string index, DData temp, long seed, int level)
        {
            var resultDb = temp.QueryData("resultDb");
            var hookBattle = role.HookBattles.Get(index);
            // These are the same identity checks as DoNormalBattle.
            if (!MatchesHookBattle(hookBattle, seed, level) || hookBattle.BeginTime <= 0 || hookBattle.Flag != 2
                || temp.QueryData("logDb")?.QueryLong("seed", 0L) != seed)
                return;

            // The result is applied only while the profile's TowerLevel still equals the level the
            // run was started with.
            if (role.Profile.TowerLevel != level)
                return;

            var state = resultDb.QueryEnum<BattleState>("state");
            var isWin = state == BattleState.WinOver;
            //挂机成功的时候记录战斗记录
            hookBattle.ProcessBattleRecord("p2", isWin, 0, role.Profile.TowerLevel, TeamType.Normal, temp);
            await CMD_TOWER_BALANCE_GAME.BalanceBattle(role.Player, isWin, role.Profile.TowerLevel);
            // TowerLevel is read again after balancing and becomes the entry's stored level.
            hookBattle.ProcessFinishBattle(role.Profile.TowerLevel, isWin, new DData("seed", seed));
            role.Player.AddExtraMessage(ExtraMessage.HookBattleListUpdata, BattleType.Tower);
            role.Player.RemoveBattle(BattleType.Tower);
        }

        #endregion

        #region RaceTower

        private static async ETTask ProcessRaceTowerBattle(this HookBattleEns self, TeamType teamType, float scale, bool isForceFinish = false)
        {
            // The race is the thousands-and-up part of Level; for example, Level 30012 gives race
            // 3.
            var race = self.Level / 10000;
            var temp = await CheckAndWaitBattle(self, teamType, scale, isForceFinish);
            if (temp == null)
                return;
            if (self.BeginTime <= 0)
                return;

            var index = self.Index;
            SingleComponent<PlayerComponent>.Instance.SendAction(self.Domain.Guid, r => DoRaceTowerBattle(r, index, temp, race), nameof(ProcessRaceTowerBattle));
        }

        /// <summary>
        /// Unlike the Normal and Tower paths, this one does no seed, flag or level check before
        /// settling.
        /// </summary>
        private static async ETTask DoRaceTowerBattle(Role role, string index, DData temp, int race)
        {
            var resultDb = temp.QueryData("resultDb");
            var hookBattle = role.HookBattles.Get(index);
            var state = resultDb.QueryEnum<BattleState>("state");
            var isWin = state == BattleState.WinOver;
            // The stage is the race's recorded progress plus 1.
            var raceLevel = role.GetRecord((int)RecordType.RaceTower, race) + 1;
            //挂机成功的时候记录战斗记录
            hookBattle.ProcessBattleRecord("p3", isWin, race, raceLevel, TeamType.TrialTower, temp);
            await role.Player.BalanceRaceTower(isWin, race, raceLevel);
            // Race and stage are packed back into one level; for example, race 3 at stage 12
            // stores 30012.
            hookBattle.ProcessFinishBattle(race * 10000 + raceLevel, isWin);
            role.Player.AddExtraMessage(ExtraMessage.HookBattleListUpdata, BattleType.RaceTower);
            role.Player.RemoveBattle(BattleType.RaceTower);
        }

        #endregion

        #region TrialTower

        /// <summary>
        /// Trial tower runs are not guarded, so there is no seed snapshot or re-match here.
        /// </summary>
        private static async ETTask ProcessTrialTowerBattle(this HookBattleEns self, TeamType teamType, BattleType type, float scale, bool isForceFinish = false)
        {
            var temp = await CheckAndWaitBattle(self, teamType, scale, isForceFinish);
            if (temp == null)
                return;
            if (self.BeginTime <= 0)
                return;
            var index = self.Index;
            var tempLevel = self.Level;
            SingleComponent<PlayerComponent>.Instance.SendAction(self.Domain.Guid, r => DoTrialTowerBattle(r, index, temp, type, tempLevel), nameof(ProcessTrialTowerBattle));
        }

        private static async ETTask DoTrialTowerBattle(Role role, string index, DData temp, BattleType type, int level)
        {
            var resultDb = temp.QueryData("resultDb");
            var hookBattle = role.HookBattles.Get(index);
            if (hookBattle is null)
                return;
            var resultLog = temp.QueryData("logDb");
            var trialTower = resultLog?.QueryData("trialTower");
            var state = resultDb.QueryEnum<BattleState>("state");
            var isWin = state == BattleState.WinOver;
            var enemyWave = trialTower?.QueryInt("PvpEnmeyWave", 0) ?? 0;
            var myWave = trialTower?.QueryInt("PvpMyWave", 0) ?? 0;
            var myMaxWave = trialTower?.QueryInt("PvpMyMaxWave", 0) ?? 0;
            var shape = trialTower?.QueryInt("Shape", 0) ?? 0;
            var seed = resultLog.QueryLong("seed", 0L);
            // A missing or zero Shape defaults to 100.
            if (shape == 0)
            {
                shape = 100;
            }
            if (!isWin)
            {
                // On a loss with a spare own wave, the next own wave is tried. For example, myWave
                // 0 with myMaxWave 3 gives 1 < 3, so it moves to wave 1. With myWave 2, 3 < 3
                // fails and the run settles.
                if (myWave + 1 < myMaxWave)
                {
                    myWave++;
                    // Only the single mode restarts on a loss. For TrialTowerAll the increased
                    // myWave is not passed on, and the code falls through to settlement.
                    if (type == BattleType.TrialTowerSingle)
                    {
                        // The team is kept before Clear so the restarted wave fights with the same
                        // team. The new OtherData carries the waves, team caches, shape and seed.
                        var teamCache = hookBattle.Team;
                        role.Player.RemoveBattle(type);
                        hookBattle.Clear();
                        var otherData = new DData("PvpEnmeyWave", enemyWave, "PvpMyMaxWave", myMaxWave, "PvpMyWave", myWave,
                            "teamcache", trialTower?.QueryData("teamcache"), "eteamcache", trialTower?.QueryData("eteamcache"),
                            "Shape", shape, "seed", seed);
                        await hookBattle.StartHookBattle(BattleState.None, level, TeamType.TrialTowerSingle, null, otherData, teamCache);
                        return;
                    }
                }
            }
            else if (enemyWave < 11)
            {
                // A win moves to the next enemy wave while enemyWave is below 11. For example, 10
                // becomes 11 and restarts. A win at 11 goes on to settlement.
                enemyWave++;
                switch (type)
                {
                    case BattleType.TrialTowerSingle:
                        {
                            var teamCache = hookBattle.Team;
                            role.Player.RemoveBattle(type);
                            hookBattle.Clear();
                            var otherData = new DData("PvpEnmeyWave", enemyWave, "PvpMyMaxWave", myMaxWave, "PvpMyWave", myWave,
                                "teamcache", trialTower?.QueryData("teamcache"), "eteamcache", trialTower?.QueryData("eteamcache"),
                                "Shape", shape, "seed", seed);
                            await hookBattle.StartHookBattle(BattleState.None, level, TeamType.TrialTowerSingle, null, otherData, teamCache);
                            break;
                        }
                    case BattleType.TrialTowerAll:
                        {
                            var teamCache = hookBattle.Team;
                            role.Player.RemoveBattle(type);
                            hookBattle.Clear();
                            var otherData = new DData("PvpEnmeyWave", enemyWave, "PvpMyMaxWave", myMaxWave, "PvpMyWave", myWave,
                                "teamcache", trialTower?.QueryData("teamcache"), "eteamcache", trialTower?.QueryData("eteamcache"),
                                "Shape", shape, "seed", seed);
                            await hookBattle.StartHookBattle(BattleState.None, level, TeamType.TrialTower, null, otherData, teamCache);
                            break;
                        }
                }
                return;
            }
            // The settlement path is reached by a loss with no spare own wave, a win at enemy wave
            // 11 or above, or a TrialTowerAll loss.
            var isTrialTowerSingle = type == BattleType.TrialTowerSingle;
            //挂机成功的时候记录战斗记录
            hookBattle.ProcessBattleRecord(isTrialTowerSingle ? "p17" : "p18", isWin, level, level,
                    isTrialTowerSingle ? TeamType.TrialTowerSingle : TeamType.TrialTower, temp);
            // Rewards depend on the reached enemyWave and the level. The bonus from the response,
            // if any, replaces the exported bonus in ProcessFinishBattle.
            var ret = await CMD_TRIAL_TOWER_BALANCE_GAME.BalanceBattle(role.Player, isWin, type, enemyWave, level);
            var bonus = ret?.QueryData("bonus");
            // The trial tower log becomes the entry's OtherData after settling.
            hookBattle.ProcessFinishBattle(level, isWin, trialTower, bonus);
            role.Player.AddExtraMessage(ExtraMessage.HookBattleListUpdata, type);
            role.Player.RemoveBattle(type);
        }

        #endregion

        #region Util

        /// <summary>
        /// Returns the simulation result only when the caller should settle it now; every other
        /// outcome returns null. A failed query also resets a guarded entry.
        /// </summary>
        public static async ETTask<DData> CheckAndWaitBattle(HookBattleEns ens, TeamType teamType, float scale, bool isForceFinish = false)
        {
            var battleType = (BattleType)ens.Type;
            var seed = ens.OtherData?.QueryLong("seed", 0L) ?? 0L;
            var level = ens.Level;
            var guarded = IsGuardedHookBattle(battleType);
            var temp = await ens.CheckBattle(battleType, teamType);
            if (temp is null)
            {
                if (guarded)
                    ens.ResetFailedHookBattle(battleType, seed, level);
                return temp;
            }

            // The entry is re-matched after the query and again after the wait, because it may
            // have been cleared or restarted with a new seed while awaiting.
            if (guarded && !MatchesHookBattle(ens, seed, level))
                return null;

            // Force-finish skips the real-time wait entirely.
            if (!isForceFinish)
            {
                var resultDb = temp.QueryData("resultDb");
                await ProcessBattleDelay(ens, resultDb, scale);
            }
            if (guarded && !MatchesHookBattle(ens, seed, level))
                return null;

            // With Flag 1, the result is stored on the player and null is returned, so the caller
            // does not settle it a second time.
            if (ens.Flag == 1)
            {
                // 请求停止挂机了，把挂机结果保存到本地，等待下次进入战斗界面后继续战斗，剩余挂机时间顺延
                ens.Domain.Player.AddBattleHookResult(battleType, temp);
                // Unless OtherData holds cancel = true, the stored result is applied right away
                // through ContinueCacheHookBattle. OtherData must be non-null here.
                if (!ens.OtherData.QueryBoolean("cancel", false))
                {
                    // 主动取消则不记录缓存
                    ens.ContinueCacheHookBattle(battleType);
                }
                return null;
            }
            return temp;
        }

        private static async ETTask ProcessBattleDelay(HookBattleEns ens, DData resultDb, float scale)
        {
            var frame = resultDb.QueryInt("frame", 0);
            // The time left in seconds is start time plus battle length minus now. With OpenLog
            // set, a fixed 10 is used instead. For example, start 1000, a 120 s battle and now
            // 1060 leave 60.
            var timeLeft = OpenLog ? 10 : ens.BeginTime + (int)BattleHelper.Frame2Time(frame) - DateMgr.Game.Now;
            if (timeLeft > 0)
            {
                scale = Math.Clamp(scale, 1f, 3f);
                // The remaining time is divided by the clamped scale and converted to
                // milliseconds. For example, 60 s at scale 2 waits 30000 ms, and a scale of 0 is
                // raised to 1.
                await TimerComponent.Instance.WaitAsync((int)(timeLeft / (scale * 1.0f) * 1000));
            }
        }

        /// <summary>
        /// Builds the simulation request from the entry's team, the hook marker, the seed (only if
        /// positive), type-specific fields and tactics, then runs it through
        /// BattleHelper.QueryBattle. It returns null if the entry is already finished, if the query
        /// fails, or if the entry finished while the query ran.
        /// </summary>
        private static async ETTask<DData> CheckBattle(this HookBattleEns self, BattleType battleType, TeamType teamType)
        {
            if (self.IsFinish)
                return null;

            var role = self.Domain.Player;
            role.FillBattleTeamDb(self.Team, (int)battleType);
            var battleData = new DData();
            battleData.SetData("team", self.Team);
            battleData.SetBoolean("isHook", true);
            var seed = self.OtherData?.QueryLong("seed", 0L) ?? 0L;
            if (seed > 0)
                battleData.SetLong("seed", seed);

            DData battleFills = null;
            var cacheDay = 0;
            switch (battleType)
            {
                case BattleType.Normal:
                    cacheDay = role.Role.GetBattleLevelWeakIndex(battleType, self.Level);
                    break;
                case BattleType.Tower:
                    battleData.SetInt("level", self.Level);
                    cacheDay = role.Role.GetBattleLevelWeakIndex(battleType, self.Level);
                    break;
                case BattleType.RaceTower:
                    // The packed level is split back apart; for example, 30012 becomes race 3 and
                    // level 12.
                    battleData.SetInt("race", self.Level / 10000);
                    battleData.SetInt("level", self.Level % 10000);
                    break;
                case BattleType.TrialTowerSingle:
                case BattleType.TrialTowerAll:
                    battleData.SetInt("PvpEnmeyWave", self.OtherData.QueryInt("PvpEnmeyWave", 0));
                    battleData.SetInt("PvpMyMaxWave", self.OtherData.QueryInt("PvpMyMaxWave", 0));
                    battleData.SetInt("PvpMyWave", self.OtherData.QueryInt("PvpMyWave", 0));
                    battleData.Set("teamcache", self.OtherData.QueryData("teamcache"));
                    battleData.Set("eteamcache", self.OtherData.QueryData("eteamcache"));
                    battleData.Set("Shape", self.OtherData.QueryInt("Shape", 0));
                    break;
            }

            // The battlefills block is added only when the weak-level index is positive, which is
            // possible only for Normal and Tower.
            if (cacheDay > 0)
            {
                battleFills = new DData("cacheDay", cacheDay);
                battleData.SetData("battlefills", battleFills);
            }

            var tacticList = BattleHelper.GetTacticsList(role.Profile);
            battleData.Set("tacticList", tacticList);
            var queryRet = await BattleHelper.QueryBattle(battleType, role, battleData, BattleCheckKind.Battle);
            if (queryRet.IsSuccess() is false)
                return null;
            if (self.IsFinish)
                return null;
            return queryRet;
        }

        /// <summary>
        /// On a win, the leaderboard-style record uses the power from the result log's nested team.
        /// If that power is 0 or missing, the current team's power is used instead. The log record
        /// is written for wins and losses alike. The Normal log also carries extValue (the
        /// chapter). RaceTower matches neither switch here.
        /// </summary>
        private static void ProcessBattleRecord(this HookBattleEns self, string recordType, bool isWin, int extValue, int level, TeamType teamType, DData temp)
        {
            if (self is null)
            {
                Log.Error("xxxxxxxx:HookBattleEns is null");
                return;
            }
            if(self.Domain is null)
            {
                Log.Error("xxxxxxxx:Role is null");
                return;
            }
            var logDb = temp?.QueryData("logDb");
            var team = self.Domain.GetTeam(teamType);
            if (isWin)
            {
                var power = logDb.QueryData("team")?.QueryData("team")?.QueryLong("Power", 0L) ?? 0L;
                if (power <= 0L)
                    power = team.Power;
                switch (self.Type)
                {
                    case (int)BattleType.Normal:
                        BattleRecordSystem.RecordNormal(SingleComponent<BattleRecordComponent>.Instance, self.Domain.Player, extValue, level, logDb, power);
                        break;
                    case (int)BattleType.Tower:
                        BattleRecordSystem.RecordTower(SingleComponent<BattleRecordComponent>.Instance, self.Domain.Player, level, logDb, power);
                        break;
                    case (int)BattleType.TrialTowerSingle:
                    case (int)BattleType.TrialTowerAll:
                        BattleRecordSystem.RecordTrialTowerTower(SingleComponent<BattleRecordComponent>.Instance, self.Domain.Player, level, logDb, power, (BattleType)self.Type);
                        break;
                }
            }
            switch (self.Type)
            {
                case (int)BattleType.Normal:
                    LogRecordComponentSystem.Record(SingleComponent<LogRecordComponent>.Instance, recordType, self.Domain.Guid, extValue, level, isWin, logDb.ToRedisX());
                    break;
                case (int)BattleType.Tower:
                    LogRecordComponentSystem.Record(SingleComponent<LogRecordComponent>.Instance, recordType, self.Domain.Guid, level, isWin, logDb.ToRedisX());
                    break;
                case (int)BattleType.TrialTowerSingle:
                case (int)BattleType.TrialTowerAll:
                    LogRecordComponentSystem.Record(SingleComponent<LogRecordComponent>.Instance, recordType, self.Domain.Guid, level, isWin, logDb.ToRedisX());
                    break;
            }
        }

        private static void ProcessFinishBattle(this HookBattleEns self, int battleLv, bool isWin, DData otherData = null, DData setBonus = null)
        {
            // Bonus comes from Domain.ExportBonus unless an explicit bonus is given, as the trial
            // tower path does.
            var bonus = self.Domain.ExportBonus();
            if (setBonus != null)
            {
                bonus = setBonus;
            }
            // Settling goes through RefreshHookBattle, so BeginTime changes only if the entry's
            // level was 0. The settled state then becomes WinOver or LoseOver with Flag 3.
            self.RefreshHookBattle(battleLv, bonus, otherData);
            self.State = isWin ? (int)BattleState.WinOver : (int)BattleState.LoseOver;
            self.Flag = 3;
        }

        public static bool IsWin(this HookBattleEns self)
        {
            return self.State == (int)BattleState.WinOver;
        }

        #endregion

        /// <summary>
        /// When true, ProcessBattleDelay waits a fixed 10 seconds (divided by scale) instead of the
        /// remaining battle time.
        /// </summary>
        public static bool OpenLog = false;
    }
}
