/*
 * Handles client and cross-server commands for themed activities: lucky draws, a card-matching
 * game, dungeon battles, lucky codes and dividend and rank payouts. It also restores saved theme
 * modules, builds one handler per theme config, tracks which themes are open, syncs roles when
 * they enter the world and routes theme charges. Most CMD_ methods read "id" from args and fetch
 * the role's theme. They then run a Check* helper that returns null or an error code, change theme
 * state, and return the bonus collected on the role. Init must restore modules before it loads
 * handlers. The Opening map filled by RefreshState decides what OnEnterWorld keeps and syncs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public static partial class ThemeComponentSystem
    {
        private const float MergeBigWatermelonTimeDriftToleranceSeconds = 120f;
        private const float MergeBigWatermelonScoreEstimateDropRatePerSecond = 15f;
        private const float MergeBigWatermelonScoreRateGraceSeconds = 20f;
        public const int MergeBigWatermelonPropShake = 1;
        public const int MergeBigWatermelonPropBuoyancy = 2;
        public const int MergeBigWatermelonPropFreeTimes = 1;

#region 指令

        /// <summary>
        /// Anniversary draw. A non-positive num is rejected before the shared draw check runs. The
        /// draw itself goes through DoDraw. Any layer gain is added to ProgValue3: if Layer goes
        /// from 2 to 5, ProgValue3 grows by 3. If Layer is unchanged or lower, ProgValue3 is left
        /// alone.
        /// </summary>
        public static async ETTask<DData> CMD_ANNIVERSARY_DRAW(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id", 0);
            var theme = role.GetTheme<AnniversaryCake>(id);
            int num = args.QueryInt("num", 0);
            if (num <= 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // Uses the same check as the carnival draw. Any non-null code ends the command with
            // that code, before any state has changed.
            string errcode = CheckCarnivalDraw(self, role, theme, num);
            if (errcode != null)
            {
                return ResponseUtil.CommonError(errcode);
            }

            int oldLayer = theme.Layer;
            // DoDraw returning false is reported as Data_Error. Otherwise the bonus accumulated on
            // the role during the draw is exported as the reply.
            bool isDone = await DoDraw(self, role, theme, num, CommonConfig.AnniversaryDrawExtraItems, 0, 1);
            if (!isDone)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            int nowLayer = theme.Layer;
            if (nowLayer > oldLayer)
            {
                theme.ProgValue3 += (nowLayer - oldLayer);
            }

            return role.ExportBonus();
        }

        /// <summary>
        /// Returns the cake dividend from the theme's handler. A missing theme is an error. A
        /// missing handler is not: it yields a zero sum and bonus.
        /// </summary>
        public static async ETTask<DData> CMD_ANNIVERSARY_DIVIDEND(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id", 0);
            var theme = role.GetTheme<AnniversaryCake>(id);
            if (theme == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var handler = GetHandler<Theme_AnniversaryCake>(self, theme.ID);
            if (handler == null)
            {
                return new DData("sum", 0L, "bonus", 0L);
            }

            return await handler.QueryDividend();
        }

        /// <summary>
        /// Carnival draw. Unlike the anniversary draw there is no separate num &gt; 0 test here, so
        /// validating num is left entirely to CheckCarnivalDraw.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_DRAW(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id", 0);
            var theme = role.GetTheme<CarnivalDraw>(id);
            int num = args.QueryInt("num", 0);

            string errcode = CheckCarnivalDraw(self, role, theme, num);
            if (errcode != null)
            {
                return ResponseUtil.CommonError(errcode);
            }

            bool isDone = await DoDraw(self, role, theme, num, CommonConfig.CarnivalDrawExtraItems, 0, 1);
            if (!isDone)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            return role.ExportBonus();
        }

        /// <summary>
        /// Starts a card round. Only level 3 counts toward JoinTimes and MaxLevelJoinTimes.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_CARD_START(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id", 0);
            var theme = role.GetTheme<CarnivalCard>(id);
            int level = args.QueryInt("level", 0);

            string errcode = CheckCarnivalCardStart(self, role, theme, level);
            if (errcode != null)
            {
                return ResponseUtil.CommonError(errcode);
            }

            if (level == 3)
            {
                theme.JoinTimes++;
                theme.MaxLevelJoinTimes++;
            }

            // Runs the balance step with true before Generate(level) and ignores its result.
            // Whatever round the theme still holds is settled before the new one is generated.
            theme.TryBalance(true);
            theme.Generate(level);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Auto-completes a card round without play. Level 3 yields a random score. Other levels
        /// pay the level bonus only once, as guarded by IsBonused. A repeat auto on an
        /// already-bonused level still answers finish=true with score 0 and whatever bonus is
        /// already on the role.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_CARD_AUTO(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id", 0);
            var theme = role.GetTheme<CarnivalCard>(id);
            int level = args.QueryInt("level", 0);

            string errcode = CheckCarnivalCardAuto(self, role, theme, level);
            if (errcode != null)
            {
                return ResponseUtil.CommonError(errcode);
            }

            theme.TryBalance(true);
            int score = 0;
            if (level == 3)
            {
                // Random.Next excludes its upper bound, so the +1 makes the config range
                // inclusive. A config of [100, 200] gives a score from 100 to 200.
                score = RandomX.I.Next(CommonConfig.CarnivalCardAutoScore[0], CommonConfig.CarnivalCardAutoScore[1] + 1);
                theme.JoinTimes++;
                theme.MaxLevelJoinTimes++;
                theme.AddAutoCardNum(level);
                theme.DailyScore += score;
                theme.TotalScore += score;
                if (score > theme.MaxScore)
                {
                    theme.MaxScore = score;
                }
                // ProgValue keeps the latest built score and ProgValue2 the best. The rank is only
                // touched when the best improves, so an equal or lower score never re-inserts.
                int sendScore = CarnivalCard.BuildScore(score, CommonConfig.CarnivalCardPlayTime[(int)level]);
                theme.ProgValue = sendScore;
                if (sendScore > theme.ProgValue2)
                {
                    theme.ProgValue2 = sendScore;
                    self.TryInsertRank(role, theme, sendScore);
                }
            }
            else if (!theme.IsBonused(level))
            {
                theme.AddAutoCardNum(level);
                self.DoBonus(role, theme.ID, level);
            }

            var data = new DData();
            data.Set("level", level);
            data.Set("finish", true);
            data.Set("score", score);
            data.Set("bonus", role.ExportBonus());
            return data;
        }

        /// <summary>
        /// Checks one flipped pair. A zero on either side counts as a miss, and a miss or a value
        /// mismatch resets the streak. A match finishes both cards and raises the streak and the
        /// max streak. It then adds the card's score plus a streak bonus to the round, daily and
        /// total scores.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_CARD_VERIFY(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id", 0);
            var theme = role.GetTheme<CarnivalCard>(id);
            int lhs = args.QueryInt("lhs", 0);
            int rhs = args.QueryInt("rhs", 0);
            string code = CheckCarnivalCardVerify(self, role, theme, lhs, rhs);
            if (code != null)
            {
                return ResponseUtil.CommonError(code);
            }

            if (lhs == 0 || rhs == 0)
            {
                theme.SerialTimes = 0;
            }
            else
            {
                int lval = theme.GetCardValue(lhs);
                int rval = theme.GetCardValue(rhs);
                if (lval != rval)
                {
                    theme.SerialTimes = 0;
                }
                else
                {
                    theme.SetCardFinish(lhs);
                    theme.SetCardFinish(rhs);
                    theme.SerialTimes++;
                    if (theme.SerialTimes > theme.MaxSerialTimes)
                    {
                        theme.MaxSerialTimes = theme.SerialTimes;
                    }
                    var config = CarnivalCardPoolConfigCategory.Instance.Get(lval);
                    // Timing cards extend the round by 5 instead of counting toward the daily and
                    // total card tallies.
                    if (config.IsTiming)
                    {
                        theme.TryAddTime(5);
                    }
                    else
                    {
                        theme.AddDailyCardNum(config.Type, 1);
                        theme.AddTotalCardNum(config.Type, 1);
                    }
                    // The streak index is clamped to the last entry of the bonus table. With a
                    // table of length 4, a streak of 6 uses index 3, so long streaks keep the top
                    // bonus.
                    int bonus = Math.Min(theme.SerialTimes, CommonConfig.CarnivalCardScorePlus.Length - 1);
                    int score = config.Score + CommonConfig.CarnivalCardScorePlus[bonus];
                    theme.Score += score;
                    theme.DailyScore += score;
                    theme.TotalScore += score;
                }
            }

            // The level is captured first because TryContinue or TryBalance may change it. A level
            // 3 round that can continue answers continue=true. Otherwise a successful balance
            // answers with the old level and the bonus. If neither applies, an empty DData is
            // returned and the round goes on.
            int oldLevel = theme.Level;
            var data = new DData();
            if (theme.Level == 3 && theme.TryContinue())
            {
                data.Set("continue", true);
            }
            else if (theme.TryBalance(false))
            {
                data.Set("level", oldLevel);
                data.Set("finish", true);
                data.Set("bonus", role.ExportBonus());
            }
            return data;
        }

        /// <summary>
        /// Client-forced settlement. TryBalance(true) is used, unlike the false used after each
        /// verify. If it settles nothing, the reply is empty.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_CARD_BALANCE(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id", 0);
            var theme = role.GetTheme<CarnivalCard>(id);
            string code = CheckCarnivalCardBalance(self, role, theme);
            if (code != null)
            {
                return ResponseUtil.CommonError(code);
            }

            int oldLevel = theme.Level;
            var data = new DData();
            if (theme.TryBalance(true))
            {
                data.Set("level", oldLevel);
                data.Set("finish", true);
                data.Set("bonus", role.ExportBonus());
            }
            return data;
        }

        /// <summary>
        /// Buys extra card plays at 50 diamonds each, so num 3 costs 150. The check runs before the
        /// diamonds are spent. The theme config name is passed to UseDiamond as the source.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_CARD_BUY_TIMES(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id", 0);
            var theme = role.GetTheme<CarnivalCard>(id);
            int num = args.QueryInt("num", 0);
            string code = CheckCarnivalCardBuy(self, role, theme, num);
            if (code != null)
            {
                return ResponseUtil.CommonError(code);
            }

            ThemesConfig config = theme.GetConfig();
            int cost = num * 50;
            role.UseDiamond(cost, config.Name);
            theme.BuyTimes += num;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Starts a dungeon battle. Stage 9 is the boss fight and every other stage uses the normal
        /// type. The new seed is returned to the client and is what the jump command later compares
        /// against the player's stored battle seed.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_DUNGEON_BATTLE(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id", 0);
            var theme = role.GetTheme<CarnivalDungeon>(id);
            int no = args.QueryInt("no", 0);
            string code = CheckCarnivalDungeonStart(self, role, theme, no);
            if (code != null)
            {
                return ResponseUtil.CommonError(code);
            }

            var seed = IdGenerater.GenerateId();
            if (no == 9)
            {
                // The theme id is stored on the player because the balance command's args carry no
                // theme id. Balance reads it back from this key.
                role.Player.Other.SetInt("CarnivalDungeon", theme.ID);
                role.Player.AddBattle(BattleType.CarnivalDungeonBoss, seed, TeamType.PVP);
            }
            else
            {
                role.Player.Other.SetInt("CarnivalDungeon", theme.ID);
                role.Player.AddBattle(BattleType.CarnivalDungeon, seed, TeamType.PVP);
            }

            return new DData("seed", (object)seed);
        }

        /// <summary>
        /// Skips a dungeon battle. It needs role.IsUnlock(123), the same start check as a normal
        /// battle and a seed matching the one stored for this battle type.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_DUNGEON_JUMP(this ThemeComponent self, Role role, DData args)
        {
            if (!role.IsUnlock(123))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int id = args.QueryInt("id", 0);
            var theme = role.GetTheme<CarnivalDungeon>(id);
            int no = args.QueryInt("no", 0);
            string code = CheckCarnivalDungeonStart(self, role, theme, no);
            if (code != null)
            {
                return ResponseUtil.CommonError(code);
            }

            var player = role.Player;
            BattleType type;
            if (no == 9)
            {
                type = BattleType.CarnivalDungeonBoss;
                // For the boss, the client's "degree" must equal theme.ProgValue, which is also
                // the value balance uses to pick the boss reward group.
                if (theme.ProgValue != args.QueryInt("degree", 0))
                {
                    return ResponseUtil.CommonError("Battle_NotMatch");
                }
            }
            else
            {
                type = BattleType.CarnivalDungeon;
            }

            long seed = args.QueryLong("seed", 0);
            if (seed != player.GetBattleSeed(type))
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }

            var response = new DData();
            // A non-null result from StartJumpBattle is returned as is and ends the command.
            // Otherwise the response it filled in is sent.
            var result = await BattleHelper.StartJumpBattle(type, player, args, response);
            if (result != null)
            {
                return result;
            }

            return response;
        }

        /// <summary>
        /// Settles a dungeon battle. Stage 9 maps to the boss type. Only a win pays, using the
        /// theme id stored when the battle started. A lost battle, or a win whose theme no longer
        /// exists, returns just isWin. Both still clear the battle, while every error return leaves
        /// it in place.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_DUNGEON_BALANCE(this ThemeComponent self, Role role, DData args)
        {
            int no = args.QueryInt("no", 0);
            var isWin = args.QueryBoolean("isWin", false);
            var result = new DData("isWin", isWin);
            BattleType battleType = no == 9 ? BattleType.CarnivalDungeonBoss : BattleType.CarnivalDungeon;
            var player = role.Player;
            if (isWin)
            {
                int themeId = role.Player.Other.QueryInt("CarnivalDungeon", 0);
                if (themeId <= 0)
                {
                    return player.CommonError(battleType, "Battle_NotMatch");
                }
                var config = ThemesConfigCategory.Instance.Get(themeId);
                var theme = role.GetTheme<CarnivalDungeon>(themeId);
                if (theme != null)
                {
                    // ProgValue2 is the stage the theme expects next. A result for any other stage
                    // is rejected as stale.
                    if (theme.ProgValue2 != no)
                    {
                        return player.CommonError(battleType, "Activity_Refreshed");
                    }
                    bool isJump = args.QueryBoolean("isJump", false);
                    // A jumped battle reuses the stored battle data. Without it, the result is
                    // queried, and a non-success reply is returned as the error.
                    var db = isJump ? player.GetBattleDb(battleType) : null;
                    if (db == null)
                    {
                        db = await BattleHelper.QueryBattleAuto(battleType, player, args);
                        if (db != null && !ErrType.IsSuccess(db))
                        {
                            return player.CommonError(battleType, db);
                        }
                    }
                    if (battleType == BattleType.CarnivalDungeonBoss)
                    {
                        // Prefers the server-checked damage from the battle data. The client's
                        // "damage" arg is only used when there is no battle data at all.
                        long damage = db?.QueryLong("checkDamage", 0) ?? args.QueryLong("damage", 0);
                        CarnivalDungeonGroupConfig groupConfig = (theme.GetCategory() as CarnivalDungeonConfigCategory).GetGroup(theme.ProgValue);
                        // Every reward tier in the boss group whose damage threshold is met pays
                        // once and is then marked. With thresholds 1000 and 5000 and a damage of
                        // 3000, only the first tier pays, and a later 6000 pays only the second.
                        foreach (var subConfig in groupConfig.Configs)
                        {
                            if (!theme.IsBonused(subConfig.Id) && damage >= subConfig.Damage)
                            {
                                role.Player.GiveBonus(subConfig.GetBonusInfos(), config.Name);
                                theme.SetBonused(subConfig.Id, true);
                            }
                        }
                        if (damage > theme.MaxDamage)
                        {
                            theme.MaxDamage = damage;
                        }
                    }
                    else
                    {
                        if (db != null)
                        {
                            if (db.QueryBoolean("iswin", false) != isWin)
                            {
                                return player.CommonError(battleType, "Battle_NotMatch");
                            }
                        }
                        // A normal stage pays its level group's bonus and advances ProgValue2 by
                        // one, so the next expected stage is no + 1. A result reported as lost by
                        // the battle data aborts the settlement before any payout.
                        int group = theme.GetGroup();
                        var levelConfig = config.GetCategory3<CarnivalDungeonLevelConfigCategory>().GetGroup(group);
                        role.Player.GiveBonus(levelConfig.GetBonusInfos(), config.Name);
                        theme.ProgValue2 += 1;
                    }
                    result.Add("bonus", role.ExportBonus());
                }
            }
            role.Player.RemoveBattle(battleType);
            return result;
        }

        /// <summary>
        /// Cross-server rank settlement. A missing rank handler returns an error. A missing list
        /// skips the payout but still writes the event log line.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_THEME_RANK_BALANCE(this ThemeComponent self, DData args)
        {
            int id = args.QueryInt("id", 0);
            var handler = self.GetRankHandler(id);
            if (handler == null)
            {
                return ResponseUtil.CommonError("IThemeRankHandler");
            }
            long dateId = args.QueryLong("date", 0L);
            long closeTime = args.QueryLong("time", 0L);
            var list = args.QueryList<RankRecord>("list", false);
            if (list != null)
            {
                handler.DoRankBonus(list, closeTime, dateId);
            }
            Log.Event("跨服活动排行", $"[{DateMgr.Game.GetTimeDesc(dateId, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(closeTime, "yyyyMMddHHmmss")}]{handler.Name}跨服活动排行奖励已发放。");
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Cross-server camp settlement. The "rank" arg is read as the camp and passed to the
        /// handler with the list and close time.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_ANNIVERSARY_GAME_CAMP_BONUS(this ThemeComponent self, DData args)
        {
            await ETTask.CompletedTask;
            int id = args.QueryInt("id", 0);
            var handler = self.GetHandler<Theme_AnniversaryGame>(id);
            if (handler == null)
            {
                return ResponseUtil.CommonError("Theme_AnniversaryGame");
            }
            int camp = args.QueryInt("rank", 0);
            long closeTime = args.QueryLong("time", 0L);
            var list = args.QueryList<RankRecord>("list", false);
            if (list != null)
            {
                handler.DoCampSettlement(list, camp, closeTime);
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Cross-server cake dividend. The sum and close time are passed with the list to the
        /// handler's dividend payout. A missing list does nothing and still reports success.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_ANNIVERSARY_CAKE_DIVIDEND(this ThemeComponent self, DData args)
        {
            await ETTask.CompletedTask;
            int id = args.QueryInt("id", 0);
            var handler = self.GetHandler<Theme_AnniversaryCake>(id);
            if (handler == null)
            {
                return ResponseUtil.CommonError("Theme_AnniversaryCake");
            }
            long sum = args.QueryLong("sum", 0L);
            long closeTime = args.QueryLong("time", 0L);
            var list = args.QueryList<RankRecord>("list", false);
            if (list != null)
            {
                handler.DoDividendBonus(list, sum, closeTime);
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Exchanges a lucky code through the zone server chosen by the theme's start time. The
        /// role's actor id is added to the forwarded args. Only a successful reply marks the task
        /// as bonused and stores the returned "value" as the code at that index. A failed reply
        /// changes nothing.
        /// </summary>
        public static async ETTask<DData> CMD_ZONE_LUCKY_CODE_EXCHANGE(this ThemeComponent self, Role role, DData args)
        {
            int index = args.QueryInt("index", 0);
            int themeId = args.QueryInt("id", 0);
            var theme = role.GetTheme<ThemeLuckyCode>(themeId);
            string errcode = self.CheckLuckyCodeExchange(role, theme, index);
            if (errcode != null)
            {
                return ResponseUtil.CommonError(errcode);
            }
            args.Set("role", role.ActorId);
            var reply = await Api.Zone.SendZone(theme.StartTime, 12040, args);
            if (!ErrType.IsSuccess(reply))
            {
                return reply;
            }
            theme.SetTaskBonused(index, true);
            theme.SetCode(index, reply.QueryInt("value", 0));
            return reply;
        }

        /// <summary>
        /// Forwards the display request to the zone server unchanged. It requires the theme to
        /// exist and be open.
        /// </summary>
        public static async ETTask<DData> CMD_ZONE_LUCKY_CODE_DISPLAY(this ThemeComponent self, Role role, DData args)
        {
            int themeId = args.QueryInt("id", 0);
            var theme = role.GetTheme<ThemeLuckyCode>(themeId);            
            if (theme == null || !theme.IsOpening())
            {
                return ResponseUtil.CommonError(ErrType.IllegalityParameter);
            }
            return await Api.Zone.SendZone(theme.StartTime, 12041, args);
        }
        /// <summary>
        /// Forwards the board request to the zone server unchanged, under the same existence and
        /// open checks as display.
        /// </summary>
        public static async ETTask<DData> CMD_ZONE_LUCKY_CODE_BOARD(this ThemeComponent self, Role role, DData args)
        {
            int themeId = args.QueryInt("id", 0);
            var theme = role.GetTheme<ThemeLuckyCode>(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return ResponseUtil.CommonError(ErrType.IllegalityParameter);
            }
            return await Api.Zone.SendZone(theme.StartTime, 12042, args);
        }
        #endregion 指令

        #region 通用

        /// <summary>
        /// Restore must finish first, so that module state is already loaded when handlers are
        /// created and initialized.
        /// </summary>
        public static async ETTask Init(this ThemeComponent self)
        {
            await self.Restore();
            LoadHandlers(self, false);
        }

        /// <summary>
        /// Starts a save for every module and waits until all of them finish before returning.
        /// </summary>
        public static async ETTask Unload(this ThemeComponent self)
        {
            using (MultiTask task = MultiTask.Create())
            {
                foreach (ThemeModule module in self.Modules.Values)
                {
                    task.Add(module.SaveAsync(false));
                }
                await task.Run();
            }
        }

        #endregion

        #region 存取相关

        /// <summary>
        /// Rebuilds the modules from the saved data. Each saved entry is matched by name to a
        /// ThemeModule subclass; unknown names are skipped, and matches are created, registered,
        /// tagged with their type name and then read. Two subclasses sharing a short type name
        /// would make Dictionary.Add throw.
        /// </summary>
        private static async ETTask Restore(this ThemeComponent self)
        {
            Message data = Message.ReadAllPath<Message>(ThemeModule.DataPath);
            EventSystem eventSystem = Game.EventSystem;

            Dictionary<string, Type> systems = new Dictionary<string, Type>();
            foreach (Type type in eventSystem.GetSubclass(typeof(ThemeModule)))
            {
                systems.Add(type.Name, type);
            }

            foreach (var pair in data)
            {
                string name = pair.Key;
                if (systems.TryGetValue(name, out Type type))
                {
                    ThemeModule module = Activator.CreateInstance(type) as ThemeModule;
                    self.Modules.Add(name, module);
                    self.Add(module);
                    var msg = pair.Value as DData;
                    module.Type = name;
                    await module.Read(msg);
                }
            }

            // A module with no saved file yet (a new server) starts empty, as the zone's modules do,
            // so the handlers find it (GetModule).
            foreach (var pair in systems)
            {
                if (!self.Modules.ContainsKey(pair.Key))
                {
                    ThemeModule module = Activator.CreateInstance(pair.Value) as ThemeModule;
                    self.Modules.Add(pair.Key, module);
                    self.Add(module);
                    module.Type = pair.Key;
                }
            }
        }

        /// <summary>
        /// Saves every module synchronously, unlike the concurrent async saves in Unload.
        /// </summary>
        private static void Scan(this ThemeComponent self)
        {
            foreach (var module in self.Modules.Values)
            {
                module.Save();
            }
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are removed from builds without
        /// the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Debug_Clear(this ThemeComponent self)
        {
            foreach (var module in self.Modules.Values)
            {
                module.Clear();
            }
        }

        #endregion 存取相关

        /// <summary>
        /// Adds to a multicast delegate. Registering the same receiver twice makes it run twice.
        /// </summary>
        public static void Register(this ThemeComponent self, Action<Role, int, int, int> taskReceiver)
        {
            self.TaskReceivers += taskReceiver;
        }

        #region 活动处理器相关

        /// <summary>
        /// Rebuilds the handler table. There is one handler per theme config, and a config with no
        /// handler type gets Theme_Common. A handler type name with no matching subclass throws
        /// KeyNotFoundException. The reload flag is passed through to each handler's Initialize.
        /// </summary>
        private static void LoadHandlers(this ThemeComponent self, bool reload = false)
        {
            self.Clear(false);
            Dictionary<string, Type> systems = new Dictionary<string, Type>();
            foreach (Type type in Game.EventSystem.GetSubclass(typeof(AThemeHandler)))
            {
                systems.Add(type.Name, type);
            }

            foreach (var config in ThemesConfigCategory.Instance.Values)
            {
                string name = config.GetHandlerType() ?? nameof(Theme_Common);
                var handler = Activator.CreateInstance(systems[name]) as AThemeHandler;
                self.Handlers.Add(config.Id, handler);
                handler.Initialize(config, reload);
            }
        }

        public static IThemeHandler GetHandler(this ThemeComponent self, int id)
        {
            if (self.Handlers.TryGetValue(id, out IThemeHandler handler))
            {
                return handler;
            }
            return null;
        }

        /// <summary>
        /// Returns null both when no handler exists for the id and when the handler is not a T.
        /// </summary>
        public static T GetHandler<T>(this ThemeComponent self, int id) where T : class
        {
            if (self.Handlers.TryGetValue(id, out IThemeHandler handler) && handler is T result)
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Returns null when the handler exists but does not implement IThemeRankHandler.
        /// </summary>
        public static IThemeRankHandler GetRankHandler(this ThemeComponent self, int id)
        {
            if (self.Handlers.TryGetValue(id, out IThemeHandler handler))
            {
                return handler as IThemeRankHandler;
            }
            return null;
        }

        public static ThemeModule GetModule(this ThemeComponent self, string type)
        {
            return self.Modules.GetValue(type);
        }

        public static T GetModule<T>(this ThemeComponent self, string type) where T : ThemeModule
        {
            return self.Modules.GetValue(type) as T;
        }

        #endregion 活动处理器相关
    
        /// <summary>
        /// The indexer set overwrites, so calling this repeatedly for an open handler keeps a
        /// single entry. A closed handler's removal is a no-op if it was never added.
        /// </summary>
        public static void RefreshState(this ThemeComponent self, IThemeHandler handler)
        {
            if (handler.IsOpening())
            {
                self.Opening[handler.ID] = handler;
            }
            else
            {
                self.Opening.Remove(handler.ID);
            }
        }

        /// <summary>
        /// On world entry, themes the role holds that are not in Opening are removed. Removals are
        /// collected first because removing while enumerating role.Themes would break the loop. A
        /// theme with a handler is stopped through it, and one without is removed directly. Every
        /// open handler then syncs the role.
        /// </summary>
        public static void OnEnterWorld(this ThemeComponent self, Role role)
        {
            // 删除不视为开启中的活动
            List<Theme> removes = null;
            foreach (Theme theme in role.Themes.Values)
            {
                if (!self.Opening.ContainsKey(theme.ID))
                {
                    removes = removes ?? new List<Theme>();
                    removes.Add(theme);
                }
            }
            if (removes != null)
            {
                foreach (var theme in removes)
                {
                    IThemeHandler handler = self.GetHandler(theme.ID);
                    if (handler != null)
                    {
                        handler.Stop(role, theme);
                    }
                    else
                    {
                        role.RemoveTheme(theme);
                    }
                }
            }
            // 同步
            foreach (var pair in self.Opening)
            {
                pair.Value.Sync(role);
            }
        }

        /// <summary>
        /// An unknown id is ignored silently.
        /// </summary>
        public static void Refresh(this ThemeComponent self, Role role, int id)
        {
            var handler = self.GetHandler(id);
            handler?.Sync(role);
        }
        
        #region Charge相关

        /// <summary>
        /// A purchase that fails the theme check goes to the rebuy path. Otherwise the theme bonus
        /// is given and the receipt is passed by ref to GiveBonus.
        /// </summary>
        public static void Charge(this ThemeComponent self, Role role, int themeId, ChargeConfig product, ref PayReceipt receipt, string logFrom)
        {
            var code = self.CheckCharge(role, themeId, receipt.GiftId);
            if (code != null)
            {
                self.ProcessReby(role, themeId, product, in receipt, logFrom);
                return;
            }
            self.GiveBonus(role, themeId, product, ref receipt, logFrom);
        }

        /// <summary>
        /// Handles a theme purchase that failed its check. If the role still has the theme, or the
        /// theme can be upgraded, the generic rebuy path runs. So does an unknown gift. Otherwise
        /// the gift's own bonus is delivered: through the charge component when the receipt ships
        /// by mail, or else by role mail with a logged charge.
        /// </summary>
        private static void ProcessReby(this ThemeComponent self, Role role, int themeId, ChargeConfig product, in PayReceipt receipt, string logFrom)
        {
            var theme = role.GetTheme(themeId);
            var themeConfig = ThemesConfigCategory.Instance.Get(themeId);
            string source = themeConfig?.Name;
            if (theme != null || ThemesConfigCategory.Instance.CanUpgrade(themeId))
            {
                SingleComponent<ChargeComponent>.Instance.ProcessRebuy(role, product, in receipt, source, logFrom);
                return;
            }
            var config = themeConfig?.GetCategory()?.GetConfig(receipt.GiftId, 0);
            if (config == null)
            {
                SingleComponent<ChargeComponent>.Instance.ProcessRebuy(role, product, in receipt, source, logFrom);
                return;
            }
            else if (receipt.ShipViaMail)
            {
                source = config.Name;
                SingleComponent<ChargeComponent>.Instance.SendBonus(role, product, in receipt, config.GetBonusInfos(), source, logFrom);
                return;
            }
            role.SendBonus(config.GetBonusInfos(), ActivitiesConfig.GetMailTitle(config.Name), ActivitiesConfig.GetMailOverflow(config.Name), null, logFrom);
            self.LogCharge(role, themeId, receipt.GiftId);
        }

        #endregion Charge相关
    }
}
