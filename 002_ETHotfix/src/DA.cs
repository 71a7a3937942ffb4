/*
 * Turns gameplay, economy, guild, ranking, chat and account events into analytics records, and
 * also calls an HTTP data service for hero comments and team line-ups. Most Log methods first
 * check EnableJP (the global acquisition flag plus a live DataPlatformComponent.DA) and the
 * [Conditional] account methods check only Enable. Each builder starts from AcquireSimple,
 * AcquireUser or Acquire, which pre-fill the role and server fields, then adds its own fields.
 * Track and UserSet queue the finished record onto the executor under the "DataPlatformComponent"
 * name and fetch the component again when the work runs. Each builder catches its own exceptions
 * and sends them to Log.Error, so a bad record never reaches the gameplay caller. Send joins the
 * configured base URL with an API path, posts JSON and parses the reply, or returns a CommonError
 * record.
 */
#define ENABLE_DASYSTEM

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public static partial class DA
    {
        /// <summary>
        /// Records one tower battle. The caller passes cost time in args under "costTime", and the
        /// tower fail count and last pass time come from the role's SerProfile.
        /// </summary>
        public static void LogBattleTower(Player player, int level, bool isWin, DData args)
        {
            // The enable check sits outside the try, so no record is built and no role state is
            // read while acquisition is off.
            if (!EnableJP()) return;

            try
            {
                // Capacity 5 covers the five fields added below. AcquireSimple adds five base
                // fields of its own, so the record starts with room for ten entries.
                DData data = AcquireSimple(player.Role, 5);
                data.Set("checkpoint", level);
                // A missing "costTime" key reads as 0, so a battle without timing is still
                // tracked, with timeUsed 0.
                data.Set("timeUsed", args.QueryInt("costTime", 0));
                data.Set("isWin", isWin);
                // Attempt number is fails plus one: a role with TowerFailTimes 2 reports
                // attendTimes 3, and a role with no failures reports 1.
                data.Set("attendTimes", player.Role.SerProfile.TowerFailTimes + 1);//挑战次数
                // GetTimeDesc swaps in the current time only for negative values, so any
                // non-negative stored pass time is formatted as it is.
                data.Set("unlockTime", GetTimeDesc(player.Role.SerProfile.LastTowerPassTime));
                Track("logBattleTower", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a stage result with its star count. actionType is always 1, and the start time
        /// and cost time come from the caller's args record.
        /// </summary>
        public static void LogTohne(Player player, int chapter, int level, bool isWin, int newStar, int maxStar, DData args)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 8);
                data.Set("actionType", 1);
                data.Set("mapId", chapter);
                data.Set("checkpoint", level);
                // An absent "startTime" reads as 0 and goes to GetTimeDesc as 0. It is not
                // replaced by the current time, because only negative values are.
                data.Set("startTime", GetTimeDesc(args.QueryLong("startTime", 0)));//开始时间
                data.Set("timeUsed", args.QueryInt("costTime", 0));
                data.Set("isWin", isWin);
                data.Set("stars", newStar);
                data.Set("maxStars", maxStar);
                Track("logTohne", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Squeezes the caller's type and level codes to two values each before tracking them.
        /// </summary>
        public static void LogExercise(Role role, int type, int level, int id, bool isWin)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 4);
                // Only type 1 maps to 1; every other value, 0 or 3 for example, is reported as 2.
                data.Set("copyType", type == 1 ? 1 : 2);//1: 历练 2: 试炼
                // Level is folded the same way: 1 stays 1 and any other level becomes 2.
                data.Set("step", level == 1 ? 1 : 2);//1: 普通 2: 困难
                data.Set("copyId", id);
                data.Set("isWin", isWin);
                Track("logExercise", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        // 天梯对战
        public static void LogBattleLadder(Role role, bool isActive, string battleID, bool isWin, int costItem, BattleResult result)
        {
            // The remaining free battle count is worked out inside the try, so a missing
            // LadderInfo is logged as an error instead of thrown.
            if (!EnableJP()) return;

            try
            {
                // Clamped at zero so extra paid battles never show a negative count: max 5 with
                // BattleCount 7 gives Math.Max(0, -2) = 0.
                int remain = Math.Max(0, role.LadderInfo.GetMaxFreeBattleTimes() - role.LadderInfo.BattleCount);
                // The side the role fought on depends on who started the battle. An active role is
                // the attacker and its opponent is the defender; a passive role is the reverse.
                BattleRoleInfo own = isActive ? result.Atker : result.Defer;
                BattleRoleInfo enemy = isActive ? result.Defer : result.Atker;

                DData data = AcquireSimple(role, 12);
                data.Set("actionType", isActive ? 1 : 2);
                data.Set("battleUid", battleID);
                data.Set("lineupPower", own.Power);
                // Concatenating with "" turns the UID result into a string, so opponentId is
                // always written as text.
                data.Set("opponentId", "" + enemy.ActorId.UID());
                data.Set("opponentPower", enemy.Power);
                data.Set("itemId", 1217);//消耗的战斗次数
                data.Set("itemNum", costItem);
                data.Set("isWin", isWin);
                data.Set("rankBefore", own.BeforeRank);
                data.Set("rankNow", own.Rank);
                // The score before the battle is rebuilt from the current score: Score 1030 with
                // WinScore 30 reports scoreBefore 1000.
                data.Set("scoreBefore", own.Score - result.WinScore);
                data.Set("scoreNow", own.Score);
                data.Set("leftTimes", remain);//剩余免费次数
                Track("logBattleLadder", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Every optional argument defaults to 0, so each maze event writes all ten fields and
        /// gives 0 to any field the caller left out.
        /// </summary>
        public static void LogMaze(Role role, int eventType, int battleLevel = 0, int node = 0, int nodeType = 0, int battleResult = 0, int skillBonus = 0, int floor = 0, int remainBattle = 0, int shopId = 0, int unit = 0)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 10);
                data.Set("eventType", eventType);
                data.Set("node", node);
                data.Set("nodeType", nodeType);
                data.Set("battleResult", battleResult);
                data.Set("skillBonus", skillBonus);
                data.Set("floor", floor);
                data.Set("battleLevel", battleLevel);
                data.Set("remainBattle", remainBattle);
                data.Set("shopId", shopId);
                data.Set("unit", unit);
                Track("logMaze", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records the progress change in one instance. The caller supplies both before and after
        /// values, so this reads no role progress itself.
        /// </summary>
        public static void LogSecretMapValue(Player player, int id, int before, int after, int battle, int eventNum, int boxNum)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 6);
                data.Set("instanceId", id);
                data.Set("progressBefore", before);
                data.Set("progressNow", after);
                data.Set("battleNum", battle);
                data.Set("eventNum", eventNum);
                data.Set("boxNum", boxNum);
                Track("logSecretMapValue", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Unlock is action 1, with no result string and the level going from 0 to 1.
        /// </summary>
        public static void LogMineUnlock(Role role, int lodeID)
        {
            LogMineOper(role, 1, lodeID, null, 0, 1);
        }

        /// <summary>
        /// Challenge is action 2. The win flag becomes the string "1" or "0", the level before the
        /// fight comes from the caller, and the current lode level is the level after.
        /// </summary>
        public static void LogMineChallenge(Role role, LodeEns lode, bool isWin, int level)
        {
            LogMineOper(role, 2, lode.ID, isWin ? "1" : "0", level, lode.Level);
        }

        /// <summary>
        /// Collect is action 3. The lode's current level fills both level fields, because
        /// collecting does not change the level.
        /// </summary>
        public static void LogMineCollect(Role role, LodeEns lode)
        {
            LogMineOper(role, 3, lode.ID, null, lode.Level, lode.Level);
        }

        /// <summary>
        /// The id is turned into a string, which makes the call bind to the private string
        /// overload, and a null result is swapped for an empty string so resultStr is never null.
        /// </summary>
        public static void LogMineOper(Role role, int type, int lodeId, string result, int bLv, int nLv)
        {
            LogMineOper(role, type, lodeId.ToString(), result ?? string.Empty, bLv, nLv);
        }

        /// <summary>
        /// Shared builder for the three mine actions. lodes is the already-converted mine id text.
        /// </summary>
        private static void LogMineOper(Role role, int type, string lodes, string result, int bLv, int nLv)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 5);
                data.Set("actionType", type);
                data.Set("mineId", lodes);
                data.Set("resultStr", result);
                data.Set("levelBefore", bLv);
                data.Set("levelNow", nLv);
                Track("logMineOper", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a mine boss fight. The caller gives the action code, boss id, level and outcome
        /// unchanged.
        /// </summary>
        public static void LogMineBoss(Role role, int actionType, int bossId, int level, bool isWin)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 4);
                data.Set("actionType", actionType);
                data.Set("bossId", bossId);
                data.Set("bossLevel", level);
                data.Set("isWin", isWin);
                Track("logMineBoss", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// The caller captures the "before" values before the roll is applied. The "now" values are
        /// read from the role here, so this must be called after the roll has updated the position
        /// and item counts.
        /// </summary>
        public static void LogDiceMapRoll(Role role, bool isAuto, int mapId, int roll, int bfPos, int bfDice, int bfCoin, int bfScore)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 12);
                // Automatic rolls are reported as action 2 and manual rolls as 1.
                data.Set("actionType", isAuto ? 2 : 1);
                data.Set("mapId", mapId);
                data.Set("rollNum", roll);
                data.Set("gridBefore", bfPos);
                // The grid reported as current is the role's dice map position at the moment of
                // logging, not a value the caller passes.
                data.Set("gridNow", role.DiceMapInfo.PosIndex);
                data.Set("diceBefore", bfDice);
                data.Set("diceNow", role.GetItemNum(1139));
                data.Set("scoreBefore", bfScore);
                data.Set("scoreNow", role.GetItemNum(1141));
                data.Set("levelBefore", role.DiceMapInfo.Level);
                data.Set("levelNow", role.DiceMapInfo.Level);
                data.Set("valueBefore", bfCoin);
                data.Set("valueNow", role.GetItemNum(1140));
                Track("logDiceMapRoll", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a map event upgrade. If the role's current dice map level has no config entry,
        /// the method returns without tracking.
        /// </summary>
        public static void LogDiceMapEventUp(Role role, int id, int level)
        {
            if (!EnableJP()) return;

            try
            {
                var c = DiceMapLevelConfigCategory.Instance.Get(role.DiceMapInfo.Level);
                // The return is inside the try, so a missing config quietly drops the event
                // without an error log.
                if (c == null) return;

                DData data = AcquireSimple(role, 4);
                data.Set("actionType", 3);
                data.Set("mapId", c.Map);
                // The before and after rows are small nested records built from the caller's
                // level. Passing level 2 gives bdLv 2 before and 3 now, so callers pass the level
                // before the upgrade.
                data.Set("bdRowBefore", new DData("bdId", id.ToString(), "bdLv", level));
                data.Set("bdRowNow", new DData("bdId", id.ToString(), "bdLv", level + 1));
                Track("logDiceMapEventUp", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a dice map level-up using the role's level after the change. It returns without
        /// tracking when that level has no config.
        /// </summary>
        public static void LogDiceMapUp(Role role)
        {
            if (!EnableJP()) return;

            try
            {
                var c = DiceMapLevelConfigCategory.Instance.Get(role.DiceMapInfo.Level);
                if (c == null) return;

                DData data = AcquireSimple(role, 4);
                data.Set("actionType", 3);
                data.Set("mapId", c.Map);
                // levelBefore is the current level minus one, so this assumes a single-step
                // increase: current level 4 reports 3 then 4.
                data.Set("levelBefore", role.DiceMapInfo.Level - 1);
                data.Set("levelNow", role.DiceMapInfo.Level);
                Track("logDiceMapUp", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records one catch with the fish id, level and size as given.
        /// </summary>
        public static void LogFishing(Role role, int fishId, int fishLevel, int fishSize)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 3);
                data.Set("fish", fishId);
                data.Set("level", fishLevel);
                data.Set("size", fishSize);
                Track("logFishing", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a diamond adventure battle. The season id is written as a string and the
        /// difficulty is written one higher than the argument.
        /// </summary>
        public static void LogDiamondAdventureBattle(Player player, int type, long season, int level, int pro_bf, int pro_now, bool win)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 6);
                data.Set("actionType", type); // 战斗类型 1:扫荡 2:手动
                data.Set("season", season.ToString()); // 赛季UID
                // An argument of 0 is written as 1, and 4 as 5.
                data.Set("level", level + 1); // 赛季中的难度
                data.Set("progressBefore", pro_bf); // 最高通关地图id
                data.Set("progressNow", pro_now);
                data.Set("isWin", win); // 是否战斗胜利获得地图积分
                Track("logDiamondAdventureBattle", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a peak god level change, working out both the action and the previous level from
        /// the new level alone.
        /// </summary>
        public static void LogCastlePeakGod(Player player, int level)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 3);
                // Level 1 counts as action 1, and anything above 1 counts as action 2; level 3
                // gives action 2 with levelBefore 2.
                data.Set("actionType", level > 1 ? 2 : 1);
                data.Set("levelBefore", level - 1);
                data.Set("levelNow", level);
                Track("logCastlePeakGod", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a peak arena battle in which every value, including the before and after area,
        /// rank and score, is supplied by the caller. Capacity 16 matches the sixteen fields set.
        /// </summary>
        public static void LogCastlePeakBattle(Player player, int type, int subType, string battleUID, string defender, long power, long defPower, int num, bool isWin, string areaBf, string areaNow, int rankBf, int rankNow, int scoreBf, int scoreNow, int free)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 16);
                data.Set("actionType", type);// 1 手动 2 扫荡
                data.Set("arenaType", subType);// 1 荣耀巅峰竞技场 2 荣耀巅峰天赋士竞技场
                data.Set("battleUid", battleUID);
                data.Set("lineupPower", power);
                data.Set("opponentId", defender);
                data.Set("opponentPower", defPower);
                data.Set("itemId", 1002);// 使用入场券
                data.Set("itemNum", num);// 入场券数量
                data.Set("isWin", isWin);// 是否胜利
                data.Set("areaBefore", areaBf);
                data.Set("areaNow", areaNow);
                data.Set("rankBefore", rankBf);
                data.Set("rankNow", rankNow);
                data.Set("scoreBefore", scoreBf);
                data.Set("scoreNow", scoreNow);
                data.Set("leftTimes", free);
                Track("logCastlePeakBattle", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        // 每周宝箱领取
        public static void LogCastlePeakSettle(Player player, int type, string subType, string area, int rank, int score)
        {
            // A settlement snapshot: the caller gives a single area, rank and score, and each goes
            // into both its before and after field.
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 8);
                data.Set("actionType", type);// 3 每日排名 4 每周宝箱
                data.Set("arenaType", subType);// 0 荣耀巅峰竞技场 1 荣耀巅峰天赋士竞技场
                data.Set("areaBefore", area);
                data.Set("areaNow", area);
                data.Set("rankBefore", rank);
                data.Set("rankNow", rank);
                data.Set("scoreBefore", score);
                data.Set("scoreNow", score);
                Track("logCastlePeakSettle", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Start of a guild boss attempt. It shares the "logLegionBoss" event name with
        /// LogLegionBossEnd, and the two are told apart by actionType 400 here and 500 there.
        /// </summary>
        public static void LogLegionBossBegin(Role role, int difficulty)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 5);
                data.Set("bossType", 100);
                data.Set("bossId", difficulty);
                // The boss uid is the guild's Guid, so every member's attempts in the same guild
                // share one uid. A role without a Legion throws here, and the catch logs it.
                data.Set("bossUid", role.Legion.Guid);
                data.Set("activityName", "公会");
                data.Set("actionType", 400);
                Track("logLegionBoss", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// End of a guild boss attempt with resultStr "1", plus a nested record pairing this
        /// fight's damage with the guild's stored LegionBossDamage.
        /// </summary>
        public static void LogLegionBossEnd(Role role, long damage, int difficulty)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 7);
                data.Set("bossType", 100);
                data.Set("bossId", difficulty);
                data.Set("bossUid", role.Legion.Guid);
                data.Set("activityName", "公会");
                data.Set("actionType", 500);
                data.Set("resultStr", "1");
                // The nested record is written as a single field, so the damage figures arrive as
                // one sub-object under infoNow.
                data.Set("infoNow", new DData("damage", damage, "highest_damage", role.Legion.LegionBossDamage));
                Track("logLegionBoss", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Entry point for daily boss events. It checks the flag at once, then starts DoLogBoss as
        /// a detached coroutine so the caller does not wait for the rank query.
        /// </summary>
        public static void LogDailyBoss(Role role, int optType, DData other = null)
        {
            if (!EnableJP()) return;

            // Coroutine() starts the task without awaiting it. Anything that fails inside is
            // caught and logged by DoLogBoss itself.
            DoLogBoss(role, optType, other).Coroutine();
        }

        /// <summary>
        /// Builds the daily boss record. optType 500 and 501 add outcome details and a rank lookup,
        /// and any other optType is tracked with only the base fields.
        /// </summary>
        private static async ETTask DoLogBoss(Role role, int optType, DData other = null)
        {
            try
            {
                DData data = AcquireSimple(role, 6);
                data.Set("bossType", 200);
                data.Set("bossId", DailyBossConfig.GetDailyBossId());
                // The boss uid is the calendar date of the role's StartTime, so all events with
                // the same start time share the same date string.
                var bossUid = DateMgr.Game.GetTimeDesc(role.DailyBossInfo.StartTime, "yyyy-MM-dd");
                data.Set("bossUid", bossUid);
                data.Set("activityName", "魔物通缉令");
                data.Set("actionType", optType);
                switch (optType)
                {
                    case 500:
                    // 500 and 501 share one path. Only 500 can be marked abandoned, and 501 takes
                    // its damage from stored role state instead of from other.
                    case 501:
                        // 成功挑战这两类操作算通关
                        DData infoNow = new DData();
                        // Abandonment is honoured only for optType 500 with a non-null other whose
                        // "isAbandon" is true. The break leaves the switch at once, so infoNow is
                        // never attached.
                        if (optType == 500 && other != null && other.QueryBoolean("isAbandon", false))
                        {
                            // 逃跑
                            data.SetString("resultStr", "3");
                            break;
                        }

                        data.Set("resultStr", "1");
                        // Precedence makes ?? apply only to the 500 branch: 501 reports the stored
                        // BossDamage, and 500 reports other's "damage", or 0 when other is null or
                        // lacks the key.
                        infoNow.SetLong("damage", optType == 501 ? role.DailyBossInfo.BossDamage : other?.QueryLong("damage", 0) ?? 0);
                        infoNow.SetLong("highestDamage", role.DailyBossInfo.BossDamage);
                        infoNow.SetLong("addDamage", role.DailyBossInfo.AccuDamage);
                        // The await is inside the try, so a failed rank query is logged and the
                        // event is dropped without being tracked.
                        var rank = await Api.Rank.QueryIndexAsync(18, role.Guid, role.DailyBossInfo.StartTime);
                        infoNow.SetLong("soloRank", rank);
                        data.Set("infoNow", infoNow);
                        break;
                }

                // The time field was set by AcquireSimple before the rank query, so it records
                // when building began and not when the query finished.
                Track("logDailyBoss", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Finds the Kuroshio theme when the caller did not pass one. When no theme can be found
        /// either way, nothing is logged.
        /// </summary>
        public static void LogKuroshio(Role role, Theme theme, int type, int optType, int bossId, DData other = null)
        {
            if (!EnableJP()) return;

            if (theme == null)
                theme = role.GetThemeKuroshio(type);
            if (theme == null) return;

            // Runs detached like LogDailyBoss, so the caller never waits for the rank handler.
            DoLogKuroshio(role, theme, type, optType, bossId, other).Coroutine();
        }

        /// <summary>
        /// Builds the Kuroshio boss record. The theme id becomes bossUid, the activity name depends
        /// on type, and optType 500 or 501 adds outcome and rank details.
        /// </summary>
        private static async ETTask DoLogKuroshio(Role role, Theme theme, int type, int optType, int bossId, DData other = null)
        {
            try
            {
                DData data = AcquireSimple(role, 6);
                data.Set("bossType", 300);
                data.Set("bossId", bossId);
                data.Set("bossUid", theme.ID.ToString());
                switch (type)
                {
                    case 32:
                        data.Set("activityName", "7天乐黑潮挑战");
                        break;
                    case 33:
                        data.Set("activityName", "黑潮挑战");
                        break;
                    // Any type other than 32 or 33 returns before Track, so such calls produce no
                    // record and no error.
                    default:
                        return;
                }
                data.Set("actionType", optType);
                switch (optType)
                {
                    case 500:
                    case 501:
                        // 成功挑战这两类操作算通关
                        DData infoNow = new DData();
                        if (optType == 500 && other != null && other.QueryBoolean("isAbandon", false))
                        {
                            // 逃跑
                            data.SetString("resultStr", "3");
                            break;
                        }
                        data.Set("resultStr", "1");
                        // Unlike the daily boss path, both 500 and 501 take damage from other,
                        // giving 0 when other is null or has no "damage" key.
                        long damage = other?.QueryLong("damage", 0) ?? 0;
                        infoNow.SetLong("damage", damage);

                        if (theme != null)
                        {
                            infoNow.SetLong("highestDamage", theme.ProgValue2);
                            // The rank handler is looked up by theme id. When none is registered,
                            // soloRank is left out but the rest of infoNow is still sent.
                            var handler = SingleComponent<ThemeComponent>.Instance.GetRankHandler(theme.ID);
                            if (handler != null)
                            {
                                var rank = await handler.QueryIndexAsync(role.Guid, theme.StartTime);
                                infoNow.SetLong("soloRank", rank);
                            }
                        }
                        data.Set("infoNow", infoNow);
                        break;
                }

                Track("logKuroshio", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Logs an event for a theme boss found through the rank handler's ID. If the role has no
        /// such ThemeBoss, nothing is logged.
        /// </summary>
        public static void LogThemeBoss(Role role, IThemeRankHandler handler, int optType, DData other = null)
        {
            if (!EnableJP()) return;

            ThemeBoss theme = role.GetTheme<ThemeBoss>(handler.ID);
            if (theme == null) return;

            // This overload of DoLogBoss is chosen by its ThemeBoss and handler parameters and
            // runs detached.
            DoLogBoss(role, theme, handler, optType, other).Coroutine();
        }

        /// <summary>
        /// Theme boss version of the daily boss builder: bossId comes from the theme config's
        /// RefConfig, and the uid is the handler's RankDate formatted as a date.
        /// </summary>
        private static async ETTask DoLogBoss(Role role, ThemeBoss theme, IThemeRankHandler handler, int optType, DData other = null)
        {
            try
            {
                DData data = AcquireSimple(role, 6);

                data.Set("bossType", 301);
                data.Set("bossId", theme.GetConfig().RefConfig);
                var bossUid = ETModel.DateMgr.Game.GetTimeDesc(handler.RankDate, "yyyy-MM-dd");
                data.Set("bossUid", bossUid);
                data.Set("activityName", "活动Boss");
                data.Set("actionType", optType);
                switch (optType)
                {
                    case 500:
                    case 501:
                        // 成功挑战这两类操作算通关
                        DData infoNow = new DData();
                        if (optType == 500 && other != null && other.QueryBoolean("isAbandon", false))
                        {
                            // 逃跑
                            data.SetString("resultStr", "3");
                            break;
                        }
                        data.Set("resultStr", "1");
                        // As with the daily boss, 501 reports the theme's stored BossDamage, and
                        // 500 reports other's "damage", or 0 when it is missing.
                        long damage = optType == 501 ? theme.BossDamage : other?.QueryLong("damage", 0) ?? 0;
                        infoNow.SetLong("damage", damage);
                        infoNow.SetLong("highestDamage", theme.BossDamage);
                        infoNow.SetLong("addDamage", theme.AccuDamage);
                        // The rank is looked up with 0 as the second argument, while the Kuroshio
                        // path passes the theme's StartTime there.
                        var rank = await handler.QueryIndexAsync(role.Guid, 0);
                        infoNow.SetLong("soloRank", rank);
                        data.Set("infoNow", infoNow);
                        break;
                }

                Track("logThemeBoss", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// levelNow is read from the player's EngineTalentInfo at call time, so call this after the
        /// level change with the old level as the argument.
        /// </summary>
        public static void LogCastleEngine(Role role, int beforeLevel)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 2);
                data.Set("levelBefore", beforeLevel);
                data.Set("levelNow", role.Player.EngineTalentInfo.Level);
                Track("logCastleEngine", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Both levels come from the profile: ArtisanLevel 7 reports before 6 and now 7, so this
        /// assumes the level has already gone up by exactly one.
        /// </summary>
        public static void LogArtisanUpgrade(Player player)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 3);
                data.Set("actionType", 2);
                data.Set("levelBefore", player.Profile.ArtisanLevel - 1);
                data.Set("levelNow", player.Profile.ArtisanLevel);
                Track("logArtisanUpgrade", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a part operation, with the action, assembly type, id, uid and count all given by
        /// the caller.
        /// </summary>
        public static void LogPart(Role role, int action, int assembly, int id, string uid, int num)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 5);
                data.Set("actionType", action);
                data.Set("assemblyType", assembly);
                data.Set("assemblyId", id);
                data.Set("assemblyUid", uid);
                data.Set("itemNum", num);
                Track("logPart", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a stele being activated on a given map node.
        /// </summary>
        public static void LogCollectionSteleActive(Role role, int map, int node)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 2);
                data.Set("map", map);
                data.Set("node", node);
                Track("logCollectionSteleActive", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a map's steles being reset. Only the map id is added to the base fields.
        /// </summary>
        public static void LogCollectionSteleReset(Role role, int map)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 1);
                data.Set("map", map);
                Track("logCollectionSteleReset", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a currency balance change. The caller supplies previous, delta and current
        /// amounts, so they are written as given and not checked against each other.
        /// </summary>
        public static void LogCurrency(Player player, int itemId, long amountPrev, long amountVar, long amountCurr, string logFrom)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 6);
                data.Set("itemId", itemId);
                data.Set("logFrom", logFrom);
                data.Set("amountPrev", amountPrev);
                data.Set("amountVar", amountVar);
                data.Set("amountCurr", amountCurr);
                // isPaid is true only when itemId equals 1002, and false for every other currency
                // logged here.
                data.Set("isPaid", itemId == 1002);
                Track("logCurrency", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        // 其他道具产出
        public static void LogItem(Player player, int classId, int current, int delta, string logFrom, bool isGot = true)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 6);
                data.Set("itemId", classId);
                data.Set("changeType", isGot ? 0 : 1);
                data.Set("changeNum", delta);
                data.Set("leftNum", current);
                data.Set("logFrom", logFrom);
                // The item name is added only when ItemConfigCategory has an entry for classId, so
                // records for unknown ids lack itemName.
                var c = ItemConfigCategory.Instance.Get(classId);
                if (c != null) data.Set("itemName", c.Name);
                Track("logItem", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records one draw result. pool is always 1, and the wish list is turned into a string
        /// array.
        /// </summary>
        public static void LogDraw(Player player, string order, int camp, int type, IList<int> wish, int index, int drawId, bool guarrantee, int before, int now, bool free = false)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 10);
                data.Set("pool", 1);
                data.Set("camp", camp);
                data.Set("orderId", order);
                // A free draw is reported with actionType 0 whatever type was passed.
                data.Set("actionType", free ? 0 : type);
                data.Set("heroId", drawId);
                data.Set("guarantee", guarrantee);
                data.Set("wishList", FormatList(wish));
                // The attempt count is a stored record value plus the caller's index: a stored 40
                // with index 3 reports 43.
                data.Set("attendTimes", player.GetRecord((int)RecordId.AcupointWallMax, (int)RecordChild.ArtisanAcupointLotteryTimes) + index);
                data.Set("luckyBefore", before);
                data.Set("luckyNow", now);
                Track("logDraw", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a shape draw. actionType carries the number of draws, and the luck value before
        /// is rebuilt from the current ShapeScore.
        /// </summary>
        public static void LogShapeDraw(Player player, int times, bool diamond, bool garantee)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 5);
                data.Set("actionType", times);
                data.Set("couponType", diamond ? 1 : 2);
                // Subtracting the draw count assumes the score went up by one per draw: ShapeScore
                // 25 after 10 draws reports luckyBefore 15.
                data.Set("luckyBefore", player.DrawInfo.ShapeScore - times);
                data.Set("luckyNow", player.DrawInfo.ShapeScore);
                data.Set("guarantee", garantee);
                Track("logShapeDraw", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a part recruit with the pool and recruit count.
        /// </summary>
        public static void LogDrawPart(Role role, int pool, int times)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 2);
                data.Set("pool", pool);
                data.Set("recruitNum", times);
                Track("logDrawPart", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// luckyBefore is the progress the caller captured earlier, and luckyNow is read from the
        /// profile, so call this after the draw is applied.
        /// </summary>
        public static void LogRelicDraw(Role role, int card, int times, int prog)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 5);
                data.Set("recruitNum", times);
                data.Set("pool", card);
                data.Set("luckyBefore", prog);
                data.Set("luckyNow", role.Profile.RelicDrawProg);
                // attendTimes is the role's progress on task type T1072 with child 0, read at call
                // time.
                data.Set("attendTimes", role.GetTaskProg((int)TaskType.T1072, 0)); // 祝圣抽取次数
                Track("logRelicDraw", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records opened treasure boxes by id and count.
        /// </summary>
        public static void LogTreasureOpen(Player player, int id, int amount)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 2);
                data.Set("boxId", id);
                data.Set("boxNum", amount);
                Track("logTreasureOpen", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Turns an int list into a string array for the wishList field. A null list becomes an
        /// empty array, and [3, 15] becomes ["3", "15"].
        /// </summary>
        private static string[] FormatList(IList<int> list)
        {
            if (list == null) return Array.Empty<string>();

            string[] ns = new string[list.Count];
            for (int i = 0; i < ns.Length; i++)
            {
                ns[i] = list[i].ToString();
            }
            return ns;
        }

        /// <summary>
        /// Records equipment gained or lost, with the class id and instance id already given as
        /// strings by the caller.
        /// </summary>
        public static void LogEquip(Player player, int actionType, string classId, string iid, int amount, string logFrom)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 5);
                data.Set("actionType", actionType);
                data.Set("eqId", classId);
                data.Set("eqUid", iid);
                data.Set("eqNum", amount);
                data.Set("logFrom", logFrom);
                Track("logEquip", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records an equipment level change. Quality is computed from the equipment at call time,
        /// while both levels come from the caller.
        /// </summary>
        public static void LogEquipOper(Player player, EquipEns equip, int type, int bLevel, int cLevel)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 6);
                data.Set("actionType", type);
                data.Set("eqId", equip.ClassId);
                data.Set("eqUid", equip.Index);
                data.Set("levelBefore", bLevel);
                data.Set("levelNow", cLevel);
                data.Set("eqQuality", equip.GetQuality());
                Track("logEquipOper", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        // 兵魂穿戴
        public static void LogEquipUp(Player player, UnitEns unit, EquipEns equip, EquipType type)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 8);
                data.Set("actionType", 1);
                data.Set("heroId", unit.UnitId);
                data.Set("heroUid", unit.Index);
                data.Set("eqPosition", type.ToString());
                data.Set("eqId", equip.ClassId);
                data.Set("eqUid", equip.Index);
                data.Set("eqLevel", equip.Level);
                data.Set("eqQuality", equip.GetQuality());
                Track("logEquipUp", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records an emblem operation across thirteen fields. The before and after skill lists go
        /// through the List&lt;string&gt; FormatList overload.
        /// </summary>
        public static void LogEmblem(Player player, int type, int itemId, string itemIID, int quality, int rate, int lv, int nLv, int resetValue, List<string> skills, List<string> nSkills, string reason, string feedType, int num = 0)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 13);
                data.Set("actionType", type); // 臂章操作类型 1 生成 2 重铸 3 强化 4 回退 5 吞噬
                data.Set("feedType", feedType);
                data.Set("armId", itemId);
                data.Set("armUid", itemIID);
                data.Set("armQuality", quality);
                data.Set("succRate", rate);
                data.Set("forgeLevelBefore", lv);
                data.Set("forgeLevelNow", nLv);
                data.Set("resetNum", resetValue);
                // A null skill list becomes an empty array, so attrListBefore and attrListNow are
                // always present.
                data.Set("attrListBefore", FormatList(skills));
                data.Set("attrListNow", FormatList(nSkills));
                data.Set("logFrom", reason);
                data.Set("itemNum", num);
                Track("logEmblem", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records an emblem being worn, removed or swapped on a unit. attachType is always 1 here,
        /// and both attribute records are written as their ToString text.
        /// </summary>
        public static void LogEquipEmblem(Player player, int type, int unitId, string unitIID, int slot, int emblemId, string emblemIID, DData emblemData, int emblemNId, string emblemNIID, DData emblemNData, string eqType)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 12);
                data.Set("actionType", type); // 穿戴/卸下类型，1 穿戴 2卸下 3替换
                data.Set("attachType", 1); // 穿戴对象类型 1 兵魂 2 武器 3 王座
                data.Set("attachId", unitId);
                data.Set("attachUid", unitIID);
                data.Set("position", slot);
                data.Set("eqIdBefore", emblemId);
                data.Set("eqUidBefore", emblemIID);
                // ToString is called on emblemData and emblemNData directly, so a null argument
                // throws, and the catch drops the record with an error log.
                data.Set("eqAttrBefore", emblemData.ToString());
                data.Set("eqIdNow", emblemNId);
                data.Set("eqUidNow", emblemNIID);
                data.Set("eqType", eqType);
                data.Set("eqAttrNow", emblemNData.ToString());
                Track("logEquipEmblem", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// A null list becomes an empty string array. Any other list is passed through as the same
        /// instance without copying, so it should not be changed after the call.
        /// </summary>
        private static object FormatList(List<string> list)
        {
            if (list == null) return Array.Empty<string>();

            return list;
        }

        /// <summary>
        /// Holy item activation is action 1 with both levels written as 0.
        /// </summary>
        public static void LogHolyItemActive(Player player, int classId)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 4);
                data.Set("actionType", 1);
                data.Set("heroId", classId);
                data.Set("levelBefore", 0);
                data.Set("levelNow", 0);
                Track("logHolyItem", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Upgrade is action 2, with the previous level taken as one less than the new level: level
        /// 5 reports 4 then 5.
        /// </summary>
        public static void LogHolyItemUpgrade(Player player, int classId, int level)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 4);
                data.Set("actionType", 2);
                data.Set("heroId", classId);
                data.Set("levelBefore", level - 1);
                data.Set("levelNow", level);
                Track("logHolyItem", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Rollback is action 3. It reports the level given as the level before and 0 as the level
        /// after.
        /// </summary>
        public static void LogHolyItemRollback(Player player, int classId, int level)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 4);
                data.Set("actionType", 3);
                data.Set("heroId", classId);
                data.Set("levelBefore", level);
                data.Set("levelNow", 0);
                Track("logHolyItem", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a relic star change. The action name is free text from the caller, and the
        /// current star is the relic's Level.
        /// </summary>
        public static void LogRelic(Player player, RelicEns relic, string type, int beforeLevel)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 4);
                data.Set("actionName", type);
                data.Set("rtreasureId", relic.ClassId);
                data.Set("starBefore", beforeLevel);
                data.Set("starNow", relic.Level);
                Track("logRelic", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Throne gain is action 0 when the throne was composed and 1 otherwise, with the level
        /// before fixed at 0.
        /// </summary>
        public static void LogThroneGain(ThroneEns throne, bool composed)
        {
            LogThrone(throne, composed ? 0 : 1, 0, throne.Star, throne.Inject);
        }

        /// <summary>
        /// Upgrade is action 2, with the level before as the current level minus one; the star is
        /// unchanged.
        /// </summary>
        public static void LogThroneUpgrade(ThroneEns throne)
        {
            LogThrone(throne, 2, throne.Level - 1, throne.Star, throne.Inject);
        }

        /// <summary>
        /// Star-up is action 3, with the star before as the current star minus one.
        /// </summary>
        public static void LogThroneStarUp(ThroneEns throne)
        {
            LogThrone(throne, 3, throne.Level, throne.Star - 1, throne.Inject);
        }

        /// <summary>
        /// Rebirth is action 4. The caller supplies the pre-rebirth level and star, because the
        /// throne already holds the reset values.
        /// </summary>
        public static void LogThroneRebirth(ThroneEns throne, int level, int star)
        {
            LogThrone(throne, 4, level, star, throne.Inject);
        }

        /// <summary>
        /// Energy injection is action 5, with level and star before equal to the current values and
        /// the current Inject as the attach id.
        /// </summary>
        public static void LogThroneEnergy(ThroneEns throne)
        {
            LogThrone(throne, 5, throne.Level, throne.Star, throne.Inject);
        }

        /// <summary>
        /// Energy removal is action 6. It takes the removed inject value from the caller, since the
        /// throne no longer holds it.
        /// </summary>
        public static void LogThroneEnergyOff(ThroneEns throne, int injiect)
        {
            LogThrone(throne, 6, throne.Level, throne.Star, injiect);
        }

        /// <summary>
        /// Shared throne builder. The role comes from the throne's Domain.Player, the "before"
        /// values come from the wrappers, and the "now" level and star are always read from the
        /// throne.
        /// </summary>
        private static void LogThrone(ThroneEns throne, int type, int level, int star, int inject)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(throne.Domain.Player.Role, 7);
                data.Set("actionType", type);
                data.Set("deedId", throne.ClassId);
                data.Set("levelBefore", level);
                data.Set("levelNow", throne.Level);
                data.Set("starBefore", star);
                data.Set("starNow", throne.Star);
                data.Set("attachId", inject);
                Track("logThrone", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a throne being attached to a unit. The unit's type id is added only when the
        /// domain can resolve the unit key.
        /// </summary>
        public static void LogThroneOn(ThroneEns throne, long unit, int slot)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(throne.Domain.Player.Role, 5);
                data.Set("actionType", 1);
                data.Set("attachId", throne.ClassId);
                data.Set("position", slot);
                data.Set("eqUidNow", unit.UID());
                // If GetUnit returns null, eqIdNow is left out but the uid and slot are still
                // tracked.
                UnitEns host = throne.Domain.GetUnit(unit);
                if (host != null) data.Set("eqIdNow", host.UnitId);
                Track("logThroneAttach", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a throne being removed from a unit, reporting the unit in the "before" fields.
        /// </summary>
        public static void LogThroneOff(ThroneEns throne, long unit, int slot)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(throne.Domain.Player.Role, 5);
                data.Set("actionType", 2);
                data.Set("attachId", throne.ClassId);
                data.Set("position", slot);
                data.Set("eqUidBefore", unit.UID());
                UnitEns host = throne.Domain.GetUnit(unit);
                if (host != null) data.Set("eqIdBefore", host.UnitId);
                Track("logThroneAttach", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a throne moving from one unit to another. Each unit's type id is looked up
        /// separately and added only when that unit resolves.
        /// </summary>
        public static void LogThroneReplace(ThroneEns throne, long before, long unit, int slot)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(throne.Domain.Player.Role, 7);
                data.Set("actionType", 3);
                data.Set("attachId", throne.ClassId);
                data.Set("position", slot);
                data.Set("eqUidBefore", before.UID());
                data.Set("eqUidNow", unit.UID());
                UnitEns host = throne.Domain.GetUnit(before);
                if (host != null) data.Set("eqIdBefore", host.UnitId);
                host = throne.Domain.GetUnit(unit);
                if (host != null) data.Set("eqIdNow", host.UnitId);
                Track("logThroneAttach", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Guild creation: action 1, with the creator's post as the actor position and the guild
        /// itself as the target.
        /// </summary>
        public static void LogLegionCreate(Role role, Legion legion) // 创建公会
        {
            TrackLegion(role, legion, 1, "创建公会", legion.GetPost(role.Guid), 1, legion.Guid);
        }

        /// <summary>
        /// Application: action 3, with the applying role as its own target.
        /// </summary>
        public static void LogLegionApply(Role role, Legion legion) // 申请入会
        {
            TrackLegion(role, legion, 3, "申请入会", legion.GetPost(role.Guid), 2, role.Guid);
        }

        /// <summary>
        /// Approval: action 5, with the approved role's guid as the target. Passing 0 as targetType
        /// means TrackLegion leaves out the targetType field.
        /// </summary>
        public static void LogLegionAgree(Role role, Legion legion, string target) // 批准入会
        {
            TrackLegion(role, legion, 5, "批准入会", 3, 0, target);
        }

        /// <summary>
        /// Rejection: action 62, targeting the rejected role.
        /// </summary>
        public static void LogLegionReject(Role role, Legion legion, string target) // 拒绝入会
        {
            TrackLegion(role, legion, 62, "拒绝入会", legion.GetPost(role.Guid), 3, target);
        }

        /// <summary>
        /// Join: action 6, targeting the joining role itself.
        /// </summary>
        public static void LogLegionJoin(Role role, Legion legion) // 加入入会
        {
            TrackLegion(role, legion, 6, "加入入会", legion.GetPost(role.Guid), 2, role.Guid);
        }

        /// <summary>
        /// Voluntary handover, action 7. The position before is fixed at 50 and the position after
        /// is the role's post once the handover is done.
        /// </summary>
        public static void LogLegionTransfer(Role role, Legion legion) // 会长传位(让位)
        {
            TrackLegion(role, legion, 7, "会长传位", 50, 2, role.Guid, 50, legion.GetPost(role.Guid));
        }

        /// <summary>
        /// Assigned handover, also action 7. It records the target's previous post as supplied and
        /// its new post as read from the guild.
        /// </summary>
        public static void LogLegionTransfer(Role role, Legion legion, string target, int prePost) // 会长传位(指派)
        {
            TrackLegion(role, legion, 7, "会长传位", 50, 3, target, prePost, legion.GetPost(target));
        }

        /// <summary>
        /// Post change, action 8. It reads the target's new post from the guild after the change,
        /// so call this after the change is stored.
        /// </summary>
        public static void LogLegionPost(Role role, Legion legion, string target, int prePost) // 职位变更
        {
            TrackLegion(role, legion, 8, "职位变更", legion.GetPost(role.Guid), 3, target, prePost, legion.GetPost(target));
        }

        /// <summary>
        /// Voluntary leave, action 9. The post is passed in because the role is no longer in the
        /// guild to look it up.
        /// </summary>
        public static void LogLegionQuit(Role role, Legion legion, int post) // 主动退出
        {
            TrackLegion(role, legion, 9, "主动退出", post, 2, role.Guid);
        }

        /// <summary>
        /// Kick, action 10. It carries the kicked member's former post as targetPsBefore only.
        /// </summary>
        public static void LogLegionKickout(Role role, Legion legion, string guid, int post) // 踢出公会 
        {
            TrackLegion(role, legion, 10, "踢出公会", legion.GetPost(role.Guid), 3, guid, post);
        }

        /// <summary>
        /// Disband, action 12, with the guild as the target.
        /// </summary>
        public static void LogLegionDimiss(Role role, Legion legion) // 解散公会
        {
            TrackLegion(role, legion, 12, "解散公会", 50, 1, legion.Guid);
        }

        /// <summary>
        /// Notice change, action 13, with the guild as the target.
        /// </summary>
        public static void LogLegionNotice(Role role, Legion legion) // 修改公会公告
        {
            TrackLegion(role, legion, 13, "修改公会公告", legion.GetPost(role.Guid), 1, legion.Guid);
        }

        /// <summary>
        /// Slogan change, action 14, with the guild as the target.
        /// </summary>
        public static void LogLegionSlogan(Role role, Legion legion)
        {
            TrackLegion(role, legion, 14, "修改公会宣言", legion.GetPost(role.Guid), 1, legion.Guid);
        }

        /// <summary>
        /// Common guild builder. A targetType of 0 leaves that field out, and each nullable post is
        /// written only when supplied, so only handover, post change and kick records carry target
        /// positions.
        /// </summary>
        private static void TrackLegion(Role role, Legion legion, int actionType, string actionCn, int erPosition, int targetType, string targetId, int? targetPsBf = null, int? targetPsNow = null)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 10);
                data.Set("actionType", actionType);
                data.Set("actionName", actionCn);
                data.Set("cocId", legion.Guid);
                data.Set("cocCn", legion.Name);
                data.Set("cocInfo", HA.GetLegionInfo(legion));
                data.Set("erPosition", erPosition);
                if (targetType != 0) data.Set("targetType", targetType);
                data.Set("targetId", targetId);
                if (targetPsBf.HasValue) data.Set("targetPsBefore", targetPsBf.Value);
                if (targetPsNow.HasValue) data.Set("targetPsNow", targetPsNow.Value);
                Track("logLegion", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a guild aid action. The friend info sub-record, pairing this server's id with
        /// frGuid, is added only when frGuid is not empty.
        /// </summary>
        public static void LogLegionAid(Player player, string guid, int id, int action, int bf = 0, int now = 0, string frGuid = "")
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 6);
                data.Set("camp", id);
                data.Set("actionType", action);
                data.Set("luckyBefore", bf);
                data.Set("luckyNow", now);
                data.Set("orderId", guid);
                if (!string.IsNullOrEmpty(frGuid))
                    data.Set("frInfo", new DData("dServerid", App.DistIdStr, "dRoleid", frGuid));
                Track("logLegionAid", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// A guild upgrade is logged as LogLegion type 1.
        /// </summary>
        public static void LogLegionUpgrade(Legion legion)
        {
            LogLegion(legion, 1);
        }

        /// <summary>
        /// Guild-wide snapshot with no role in it, so the record starts from Acquire, which holds
        /// only server fields, and the local functions build the member list and active count.
        /// </summary>
        public static void LogLegion(Legion legion, int type)
        {
            // Sizes the array from MemberCount and stops once it is full. If Members holds fewer
            // entries than that, the remaining slots stay null.
            DData[] GetMembers(Legion i)
            {
                int count = i.MemberCount;
                DData[] members = new DData[count];
                int cursor = 0;
                foreach (LegionMember m in i.Members.Values)
                {
                    members[cursor++] = new DData("playerid", m.Guid, "serverid", App.DistIdStr, "power", m.Power);
                    if (cursor >= count) break;
                }
                return members;
            }

            // Counts members whose offline value divided by 86400 is below 3. With integer
            // division, 259199 counts and 259200 does not.
            int GetActiveMemberCount(Legion m)
            {
                int cnt = 0;
                foreach (LegionMember i in m.Members.Values)
                {
                    if (i.GetOfflineTimeAgo() / 86400 < 3) cnt++;
                }
                return cnt;
            }

            // This check comes after the local function declarations but before any of them run,
            // so disabled acquisition still does no member work.
            if (!EnableJP()) return;

            try
            {
                DData data = Acquire(17);
                data.Set("actionType", type);
                // areaId is the first item of the tuple ParseGroup returns for this server's
                // DistId.
                data.Set("areaId", DistInfo.ParseGroup(App.DistId).Item1);
                data.Set("cocId", legion.Guid);
                data.Set("cocCn", legion.Name);
                data.Set("cocCreateTime", GetTimeDesc(legion.Profile.CreateTime));
                data.Set("presidentId", legion.Profile.Leader);
                data.Set("cocLevel", legion.Level);
                // Guild rank and power are always written as 0 here.
                data.Set("cocRank", 0);// 开服至今达成公会排名
                data.Set("cocPower", 0);
                data.Set("memberNum", legion.MemberCount);
                data.Set("memberList", GetMembers(legion));
                data.Set("memberActiveNum", GetActiveMemberCount(legion));
                data.Set("cocActive", legion.GetTotalActive());
                data.Set("cocThree", legion.GetThreeDayActive());
                // A fresh id is made for each snapshot, so repeated updates of the same guild
                // still produce distinct records.
                data.Set("guid", IdGenerater.GenerateId().UID());
                Track("logLegionUpdate", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a level change. The type label says where the level came from, and both levels
        /// come from the caller.
        /// </summary>
        public static void LogLevelUp(Player player, string levelUpType, int bLevel, int cLevel)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 3);
                data.Set("levelUpType", levelUpType); // 等级来源类型
                data.Set("levelPrev", bLevel);
                data.Set("level", cLevel);
                Track("logLevelUp", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a main chapter battle. The chapter and stage are packed into one number, and the
        /// attempt count comes from the role's ChapterFailTimes.
        /// </summary>
        public static void LogBattleChapter(Player player, int chapter, int level, bool isWin, DData args)
        {
            if (!EnableJP()) return;

            try
            {
                SerProfileInfo serInfo = player.Role.SerProfile;
                DData data = AcquireSimple(player.Role, 7);
                data.Set("mapId", chapter);
                // GetBattleLevel packs chapter 12, stage 5 into 12005.
                data.Set("checkPoint", GetBattleLevel(chapter, level));
                data.Set("startTime", GetTimeDesc(args.QueryLong("startTime", 0)));//开始时间
                data.Set("timeUsed", args.QueryInt("costTime", 0));
                data.Set("isWin", isWin);
                // It counts as a first attempt only when no chapter fails are recorded;
                // attendTimes below is the same count plus one.
                data.Set("isFirst", serInfo.ChapterFailTimes == 0); // 是否首次点击
                data.Set("attendTimes", serInfo.ChapterFailTimes + 1); // 关卡重打次数,开始为1
                Track("logBattleChapter", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Negative input gives the current time in the standard format. Any other value, 0
        /// included, is formatted as a timestamp with milliseconds.
        /// </summary>
        private static string GetTimeDesc(long time)
        {
            if(time < 0)
            {
                return DateMgr.Local.NowStdFormat;
            }
            return DateMgr.Local.GetTimeDesc(time, "yyyy-MM-dd HH:mm:ss.fff");
        }

        /// <summary>
        /// Records a zone dan battle whose before, after and defence info records are built by the
        /// caller and nested unchanged.
        /// </summary>
        public static void LogZoneDanBattle(Player player, int type, string season, DData info1, DData info2, DData info3)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 5);
                data.Set("actionType", type);
                data.Set("season", season);
                data.Set("infoBefore", info1);
                data.Set("infoNow", info2);
                data.Set("defNow", info3);
                Track("logZoneDanBattle", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a god-fall battle with caller-built before and after info records.
        /// </summary>
        public static void LogGodFallBattle(Player player, int type, string season, DData info1, DData info2)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 4);
                data.Set("actionType", type);
                data.Set("season", season);
                data.Set("infoBefore", info1);
                data.Set("infoNow", info2);
                Track("logGodFallBattle", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        // Rank
        public static async ETVoid LogRank(long now)
        {
            if (!EnableJP()) return;

            // Subtracting one day's seconds from today's start gives the start of yesterday, so
            // ranks are recorded for the day that has just ended.
            int time = DateMgr.Game.GetDayStartTime(now) - DateMgr.SECOND_OF_DAY;

            // The using block disposes the MultiTask after all added tasks finish, or after Run
            // throws.
            using (var task = MultiTask.Create())
            {
                foreach (RankConfig c in RankConfigCategory.Instance.Values)
                {
                    if (!c.IsThemeLike) task.Add(LogNormalRank(c, time));
                }
                await task.Run();
            }
        }

        /// <summary>
        /// A count of 0 or less means the config's ShowNum. Distribution ranks are logged directly,
        /// zone ranks go through the zone check, and configs that are neither are skipped.
        /// </summary>
        private static async ETTask LogNormalRank(RankConfig config, long time, int count = 0)
        {
            if (count <= 0)
                count = config.ShowNum;

            if (config.IsDist)
            {
                await DoLogNormalRank(config, time, count);
            }
            else if (config.IsZone)
            {
                await LogZoneNormalRank(config, time, count);
            }
        }

        /// <summary>
        /// Zone ranks are logged only when GameServerConfig.IsZoneFirst(time) is true, and are
        /// skipped on other servers.
        /// </summary>
        private static async ETTask LogZoneNormalRank(RankConfig config, long time, int count)
        {
            if (!ETModel.App.GameServerConfig.IsZoneFirst(time)) return;

            await DoLogNormalRank(config, time, count);
        }

        /// <summary>
        /// Fetches members with the arguments 1 and count for the given day, then logs them with
        /// subtype 0 under the config's id and name.
        /// </summary>
        private static async ETTask DoLogNormalRank(RankConfig config, long time, int count)
        {
            var list = await Api.Rank.QueryMembersAsync(config.Id, 1, count, time);
            LogRank(config.Id, 0, time, config.Name, list);
        }

        /// <summary>
        /// Flattens rank members into "guid:name:rank:score" strings: a member with guid "a1", name
        /// "Kai", rank 2 and score 900 gives "a1:Kai:2:900".
        /// </summary>
        public static void LogRank(int type, int subType, long time, string name, RankMember[] list)
        {
            if (!EnableJP()) return;

            try
            {
                // A null list gives an empty list, so a rank with no members is still tracked with
                // an empty dataList.
                List<string> l = new List<string>(list == null ? 0 : list.Length);
                if (list != null)
                {
                    for (int i = 0, count = list.Length; i < count; i++)
                    {
                        // Type 1003 adds a fifth segment from ZoneDanConfigCategory.GetRank, using
                        // the score cast to int together with the rank.
                        RankMember e = list[i];
                        // roleId:昵称:排名:分数
                        if (type == 1003) l.Add($"{e.Guid}:{e.Name}:{e.Rank}:{e.Score}:{ZoneDanConfigCategory.Instance.GetRank((int)e.Score, e.Rank)}");
                        else l.Add($"{e.Guid}:{e.Name}:{e.Rank}:{e.Score}");
                    }
                }

                DData data = Acquire(8);
                data.Set("rankType", type);
                data.Set("rankStype", subType);
                data.Set("rankName", name);
                data.Set("dataList", l);
                data.Set("areaId", DistInfo.ParseGroup(App.DistId).Item1);
                // rankDate is only the date part of the day being recorded, so records for the
                // same day share it.
                data.Set("rankDate", DateMgr.Local.GetTimeDesc(time, "yyyy-MM-dd"));
                data.Set("guid", IdGenerater.GenerateId().UID());
                Track("logRank", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a unit change. Grade, flag and amount are sent as strings, and level, awaken,
        /// skin and source go in a nested extra body.
        /// </summary>
        public static void LogUnit(Player player, UnitEns unit, int type, int change, string logFrom = null, int skin = 0)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 5);
                data.Set("mateId", unit.UnitId.ToString());
                // The grade is the Quality enum name for the unit's quality value, or its number
                // when no name matches.
                data.Set("mateGrade", $"{(Quality)unit.Quality}");
                data.Set("mateChangeFlag", $"{type}");
                data.Set("mateChangeAmount", $"{change}");
                data.Set("extraLogBody", new DData("logfrom", logFrom, "level", unit.Level, "awaken", unit.Awaken, "skin", skin));
                Track("logUnit", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records an appearance change with the action, appearance type and id as given.
        /// </summary>
        public static void LogFigure(Player player, int type, int classId, int action)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 3);
                data.Set("actionType", action);
                data.Set("outlookType", type);
                data.Set("outlookId", classId);
                Track("logFigure", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a castle shape star change with the star before from the caller and the current
        /// star from the shape.
        /// </summary>
        public static void LogShape(Player player, ShapeEns shape, int type, int beforeStar)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 4);
                data.Set("actionType", type);
                data.Set("castleId", shape.ClassId);
                data.Set("starBefore", beforeStar);
                data.Set("starNow", shape.Star);
                Track("logShape", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Star-up of an artifact. The star before is the current star minus one, so call this
        /// after the increase: Star 4 reports 3 then 4.
        /// </summary>
        public static void LogArtifactStarUp(Player player, CollectionEns artifact)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 4);
                data.Set("colId", artifact.ID);
                data.Set("colQuality", artifact.GetQuality());
                data.Set("starBefore", artifact.Star - 1);
                data.Set("starNow", artifact.Star);
                Track("logArtifactStarUp", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a reward board task with its description id, config id and the quality as an
        /// int.
        /// </summary>
        public static void LogRewardBoard(Player player, RewardBoardEns assign, Quality quality)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 3);
                data.Set("taskId", assign.DescID);
                data.Set("configId", assign.ConfigID);
                data.Set("quality", (int)quality);
                Track("logRewardBoard", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Zodiac upgrade is action 1. The caller passes the level before the upgrade.
        /// </summary>
        public static void LogZodiacUpgrade(Role role, UnitJob job, int level)
        {
            LogZodiac(role, 1, job, level);
        }

        /// <summary>
        /// Zodiac reset is action 2, with the level before the reset passed the same way.
        /// </summary>
        public static void LogZodiacReset(Role role, UnitJob job, int level)
        {
            LogZodiac(role, 2, job, level);
        }

        /// <summary>
        /// The level after is read through ZodiacConfigCategory for the player and job at call
        /// time, so call this after the change is applied.
        /// </summary>
        private static void LogZodiac(Role role, int type, UnitJob job, int level)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 4);
                data.Set("actionType", type);
                data.Set("career", (int)job);
                data.Set("levelBefore", level);
                data.Set("levelNow", ZodiacConfigCategory.Instance.GetJobLevel(role.Player, job));
                Track("logZodiac", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records the resonance unit level with its previous level and current limit, all from the
        /// caller.
        /// </summary>
        public static void LogResonanceUnitLevel(Player player, int level, int beforeLevel, int limitLevel)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 3);
                data.Set("level", level);
                data.Set("levelBefore", beforeLevel);
                data.Set("limitLevel", limitLevel);
                Track("logResonanceUnitLevel", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        // 0爵杖 1头盔 2盔甲
        public static void LogResonanceEquip(Player player, int eType, int level, int quality, int awake, int sLevel, int star)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 6);
                data.Set("eType", eType);
                data.Set("level", level);
                data.Set("quality", quality);
                data.Set("awake", awake);
                data.Set("sLevel", sLevel);
                data.Set("star", star);
                Track("logResonanceEquip", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a resonance slot change with the unit guid and type id before and after.
        /// </summary>
        public static void LogResonanceUnitSlot(Player player, int slot, string unitGuid, string bUnitGuid, int unitId, int bUnitId)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(player.Role, 5);
                data.Set("slot", slot);
                data.Set("unitGuid", unitGuid);
                data.Set("unitGuidBefore", bUnitGuid);
                data.Set("unitId", unitId);
                data.Set("unitIdBefore", bUnitId);
                Track("logResonanceUnitSlot", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Records a holy item swap as action 1, with the item put on and the item taken off.
        /// </summary>
        public static void LogResonateHolySet(Role role, int up, int down)
        {
            if (!EnableJP()) return;

            try
            {
                DData data = AcquireSimple(role, 3);
                data.Set("actionType", 1);
                data.Set("upHolyId", up);
                data.Set("downHolyId", down);
                Track("logResonateHolySet", data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// Because of [Conditional], calls to this exist only where ENABLE_DASYSTEM is defined at
        /// the call site. It checks only Enable, so it ignores App.EnableDataAcquisition.
        /// </summary>
        [Conditional("ENABLE_DASYSTEM")]
        public static void SetLogin(Player player, int state)
        {
            if (!Enable()) return;

            // A LastOnlineTime of 0 marks a player with no earlier online time, and that triggers
            // the register record.
            if (player.Figure.LastOnlineTime == 0)
                LogRegister(player.Role);
        }

        [Conditional("ENABLE_DASYSTEM")]
        public static void SetLogout(Player player, int state)
        {
            // On logout, sends the full user snapshot through LogUser.
            if (!Enable()) return;

            LogUser(player.Role);
        }

        /// <summary>
        /// Registration uses the user snapshot plus account, server and creation time, and goes
        /// through UserSet instead of Track.
        /// </summary>
        [Conditional("ENABLE_DASYSTEM")]
        public static void LogRegister(Role role)
        {
            if (!Enable()) return;

            try
            {
                DData data = AcquireUser(role, 4);
                data.Set("userId", role.SerProfile.Account);
                data.Set("serverId", App.DistId);
                data.Set("serverName", App.Name);
                data.Set("createTime", role.CreateTime);
                UserSet(data);
            }
            catch (Exception err) { Log.Error(err); }
        }

        /// <summary>
        /// On the first charge, adds the first pay time, level and chapter to the snapshot. Later
        /// charges send the plain snapshot.
        /// </summary>
        [Conditional("ENABLE_DASYSTEM")]
        public static void SetCharge(Role role, bool first)
        {
            if (!Enable()) return;

            try
            {
                DData data = null;
                if (first)
                {
                    data = AcquireUser(role, 3);
                    data.Set("firstPayTime", role.Charge.LastChargeTime);
                    data.Set("firstPayLevel", role.Level);
                    // The first-pay chapter uses the same chapter × 1000 + stage packing as
                    // chapterLevel.
                    data.Set("firstPayChapter", GetBattleLevel(role.Profile));
                }
                else
                {
                    data = AcquireUser(role, 0);
                }
                UserSet(data);
            }
            catch (Exception err){  Log.Error(err); }
        }

        /// <summary>
        /// Sends the current user snapshot with no extra fields.
        /// </summary>
        [Conditional("ENABLE_DASYSTEM")]
        public static void LogUser(Role role)
        {
            if (!Enable()) return;

            try
            {
                DData data = AcquireUser(role, 0);
                UserSet(data);
            }
            catch (Exception err){  Log.Error(err); }
        }

        /// <summary>
        /// Online count record with no role: aliveNum is the PlayerComponent count and activeNum is
        /// the PlayerSessionComponent count.
        /// </summary>
        [Conditional("ENABLE_DASYSTEM")]
        public static void LogOnline()
        {
            if (!Enable()) return;

            try
            {
                DData data = Acquire(2);
                data.Set("aliveNum", SingleComponent<PlayerComponent>.Instance.Count);   // 存活人数
                data.Set("activeNum", SingleComponent<PlayerSessionComponent>.Instance.Count);// 活跃人数
                Track("logOnline", data);
            }
            catch (Exception err){  Log.Error(err); }
        }

        /// <summary>
        /// Records a chat message. The target id and name are added only when the chat has a
        /// non-empty TargetGuid.
        /// </summary>
        [Conditional("ENABLE_DASYSTEM")]
        public static void LogChat(Role role, Chat chat)
        {
            if (!Enable()) return;

            try
            {
                DData data = AcquireSimple(role, 5);
                data.Set("message", chat.GetLogMessage());
                data.Set("channel", chat.Channel);
                data.Set("state", chat.State);
                if (!string.IsNullOrEmpty(chat.TargetGuid))
                {
                    data.Set("targetId", chat.TargetGuid);
                    data.Set("targetName", chat.TargetName);
                }
                Track("logChat", data);
            }
            catch (Exception err){  Log.Error(err); }
        }

        /// <summary>
        /// Bullet chat is filed under logChat as well. Its channel is the BulletRoom enum value
        /// plus the room number, so room 2 is written as BulletRoom + 2.
        /// </summary>
        [Conditional("ENABLE_DASYSTEM")]
        public static void LogChat(Role role, BulletChat chat)
        {
            if (!Enable()) return;

            try
            {
                DData data = AcquireSimple(role, 3);
                data.Set("message", chat.GetLogMessage());
                data.Set("channel", (int)BaseChatRoom.BulletRoom + chat.Room);
                data.Set("state", chat.State);
                Track("logChat", data);
            }
            catch (Exception err){  Log.Error(err); }
        }

        /// <summary>
        /// Pushes a hero comment to the data service, skipping the acquisition flag. Score is sent
        /// only when positive and the comment only when not empty.
        /// </summary>
        public static async ETTask<DData> SendHeroComment(int unitId, string guid, string name, int distId, string distName, int score, string comment = null)
        {
            DData args = new DData();
            args.Set("roleId", guid);
            args.Set("roleName", name);
            args.Set("serverId", distId.ToString());
            args.Set("serverName", distName);
            args.Set("heroUnitId", unitId.ToString());
            if (score > 0)
                args.Set("score", score);
            if (!string.IsNullOrEmpty(comment))
                args.Set("comment", comment);
            args.Set("time", DateMgr.Local.Now);

            var api = "api/push/data/heroComment";
            var req = new DData();
            // The event id depends only on the unit and role, so one role's comments on one hero
            // always share the same id.
            req.Set("event_id", $"comment_{unitId}_{guid}");
            req.Set("event_time", DateMgr.Local.NowStdFormat);
            req.Set("properties", args);
            var result = await Send(api, req);
            return result;
        }

        /// <summary>
        /// Pushes a like. The comment id is suffixed with the unit id, and the event id joins unit,
        /// comment and liker.
        /// </summary>
        public static async ETTask<DData> SendHeroCommentGood(int unitId, string guid, string name, int distId, string distName, string commentId)
        {
            DData args = new DData();
            args.Set("roleId", guid);
            args.Set("roleName", name);
            args.Set("serverId", distId.ToString());
            args.Set("serverName", distName);
            args.Set("commentId", $"{commentId}_{unitId}");
            args.Set("time", DateMgr.Local.Now);

            var api = "api/push/data/commentLike";
            var req = new DData();
            // SendHeroCommentCancelGood rebuilds this exact "like_{unit}_{comment}_{guid}" id to
            // delete the like, so the two formats must stay identical.
            req.Set("event_id", $"like_{unitId}_{commentId}_{guid}");
            req.Set("event_time", DateMgr.Local.NowStdFormat);
            req.Set("properties", args);
            var result = await Send(api, req);
            return result;
        }

        /// <summary>
        /// Deletes a like event by rebuilding its id. cascadeDelete is sent as false.
        /// </summary>
        public static async ETTask<DData> SendHeroCommentCancelGood(int unitId, string guid, string commentId)
        {
            var api = "api/pull-event-data/delete-by-id";
            var req = new DData();
            req.Set("eventType", "commentLike");
            req.Set("eventId", $"like_{unitId}_{commentId}_{guid}");
            req.Set("cascadeDelete", false);
            var result = await Send(api, req);
            return result;
        }

        /// <summary>
        /// Fetches a page of comments for a hero, optionally limited to one role, sorted by
        /// relatedCount or by time.
        /// </summary>
        public static async ETTask<DData> GetHeroComment(int unitId, bool isRelated, int page, int pageSize, string guid = null)
        {
            DData args = new DData();
            args.Set("heroUnitId", unitId.ToString());
            if (!string.IsNullOrEmpty(guid))
                args.Set("roleId", guid);

            var api = "api/pull-event-data/ranked-by-related";
            DData req = new DData();
            req.Set("eventType", "heroComment");
            req.Set("filters", args);
            req.Set("page", page);
            req.Set("pageSize", pageSize);
            if (isRelated)
            {
                req.Set("sortBy", "relatedCount");
            }
            else
            {
                req.Set("sortBy", "time");
            }
            var result = await Send(api, req);
            return result;
        }

        /// <summary>
        /// Asks the service for the average score over this hero's comments with score above 0.
        /// Comments sent without a score are outside that filter.
        /// </summary>
        public static async ETTask<DData> GetHeroScore(int unitId)
        {
            var api = "api/pull-event-data/aggregation";
            var req = new DData();
            req.Set("eventType", "heroComment");
            req.Set("fieldKey", "score");
            req.Set("aggregation", "avg");
            req.Set("filters", new DData("heroUnitId", unitId.ToString(), "score", new DData("$gt", 0)));
            var result = await Send(api, req);
            return result;
        }

        /// <summary>
        /// Pushes a team line-up. The event id uses a fresh instance id, so each upload is a
        /// separate event.
        /// </summary>
        public static async ETTask<DData> SendLineArray(DData properties)
        {
            var api = "api/push/data/lineArray";
            var req = new DData();
            req.Set("event_id", $"lineArray_{IdGenerater.GenerateInstanceId()}");
            req.Set("event_time", DateMgr.Local.NowStdFormat);
            req.Set("properties", properties);
            var result = await Send(api, req);
            return result;
        }

        /// <summary>
        /// Builds a line-up summary from a team and uploads it. Front units are written as one-pair
        /// records, and the team's slotted units are grouped by unit type.
        /// </summary>
        public static async void UploadTeamData(Role self, TeamEns teamEns)
        {
            if (!EnableJP()) return;

            DData msg = new DData();
            msg.Set("guid", self.Guid);
            msg.Set("linepower", teamEns.Power.ToString());
            msg.Set("linenum", teamEns.No.ToString());
            msg.Set("castle", $"{teamEns.Shape}");
            UnitEns c = teamEns.GetUnit(UnitPosType.Army);
            // Each front slot becomes the string form of a one-pair record mapping unit id to
            // power, and an empty slot leaves its field out.
            if (c != null) msg.Set("army", new DData($"{c.UnitId}", $"{c.Power}").ToString());
            c = teamEns.GetUnit(UnitPosType.Pioneer);
            if (c != null) msg.Set("armor", new DData($"{c.UnitId}", $"{c.Power}").ToString());
            c = teamEns.GetUnit(UnitPosType.Guard);
            if (c != null) msg.Set("turret", new DData($"{c.UnitId}", $"{c.Power}").ToString());
            DData heroes = new DData();
            DData pioneers = new DData();
            foreach (var dic in teamEns.IID2Slot)
            {
                // Slot keys that no longer resolve to a unit on the role are skipped.
                UnitEns unit = self.GetUnit(dic.Key);
                if (unit == null) continue;

                // Only Guard and Charger units are collected, each as "level:quality:power". Other
                // unit types are left out of both groups.
                switch (unit.Config().UnitType)
                {
                    case UnitType.Guard:
                        heroes.Add($"{unit.UnitId}", $"{unit.Level}:{unit.Quality}:{unit.Power}");
                        break;
                    case UnitType.Charger:
                        pioneers.Add($"{unit.UnitId}", $"{unit.Level}:{unit.Quality}:{unit.Power}");
                        break;
                }
            }
            if (heroes.Count > 0) msg.Set("hero", heroes.ToString());
            if (pioneers.Count > 0) msg.Set("pioneer", pioneers.ToString());
            var response = await SendLineArray(msg);
            // Any reply whose "code" is not 200 is logged with the guid and full reply, and a
            // missing code reads as 0.
            if (response.QueryInt("code", 0) != 200)
            {
                Log.Error($"Send LineArray failed : [ guid : {self.Guid}, result : {response.ToString()} ]");
            }
        }

        /// <summary>
        /// Common HTTP path for the data service. An empty base URL returns CommonError("NotOpen")
        /// before any request is made.
        /// </summary>
        public static async ETTask<DData> Send(string api, DData args)
        {
            // Concat URL
            var baseUrl = App.Options.Settings.DataAcquisitionUrl;
            if (string.IsNullOrEmpty(baseUrl))
            {
                return ResponseUtil.CommonError("NotOpen");
            }
            // A slash is added only when the base lacks one, so bases with and without a trailing
            // '/' give the same URL.
            var url = baseUrl.EndsWith('/') ? baseUrl + api : baseUrl + '/' + api;

            var fromServerMsg = await HttpX.PostJsonAsync(url, args);
            // A null reply from PostJsonAsync becomes CommonError("Server_Connect_Fail").
            // Otherwise the reply text is parsed as JSON into a DData.
            if (fromServerMsg == null)
                return ResponseUtil.CommonError("Server_Connect_Fail");

            return DData.RestoreJson(fromServerMsg);
        }

        /// <summary>
        /// Stops the scanner first so no more online scans are queued. It then waits for DA.Close
        /// to run under the same executor name Track and UserSet use, and clears DA last.
        /// </summary>
        public static async ETTask Unload(this DataPlatformComponent self)
        {
            self.Scanner?.Dispose();
            self.Scanner = null;

            if(self.DA != null)
            {
                await Executor.I.Wait(() => self.DA.Close(), "DataPlatformComponent");
                // Once DA is null, Enable and EnableJP return false, so later Log calls return at
                // once.
                self.DA = null;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool Enable()
        {
            // Acquisition counts as available only while the DataPlatformComponent singleton holds
            // a DA instance.
            return SingleComponent<DataPlatformComponent>.Instance.DA != null;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool EnableJP()
        {
            // Gameplay logs need both the application switch and a live DA; account and chat logs
            // check only Enable.
            return App.EnableDataAcquisition && Enable();
        }

        /// <summary>
        /// Adds the five role and server fields shared by most events. The initial size is those
        /// five plus the caller's count of extra fields.
        /// </summary>
        private static DData AcquireSimple(Role role, int capacity)
        {
            DData data = new DData(5 + capacity);
            data.Set("roleId", role.Guid);
            data.Set("roleName", role.Name);
            data.Set("serverId", App.DistId);
            data.Set("serverName", App.Name);
            data.Set("time", DateMgr.Local.Now);
            return data;
        }

        /// <summary>
        /// Full user snapshot of 22 base fields, covering progress, login times and charge totals,
        /// with room for the caller's extras.
        /// </summary>
        private static DData AcquireUser(Role role, int capacity)
        {
            DData data = new DData(22 + capacity);
            data.Set("roleId", role.Guid);
            data.Set("roleName", role.Name);
            data.Set("roleLevel", role.Level);
            data.Set("rolePower", role.MaxPower);
            PlayerProfile p = role.Profile;
            data.Set("gold", p.Gold);
            data.Set("diamond", p.Diamond);
            data.Set("towerLevel", p.TowerLevel);
            data.Set("chapterLevel", GetBattleLevel(p)); // 章节关卡进度
            // Packs the challenge progress as chapter × 100 + level: chapter 3, level 7 gives 307.
            data.Set("cdLevel", role.ChallengeDungeonInfo.Chapter * 100 + role.ChallengeDungeonInfo.Level); // 历练试炼通关进度
            data.Set("cdMulti", role.ChallengeDungeonInfo.IsMulti); // 历练试炼连战进度100以下通关次数
            data.Set("jobLv1", role.JobTrialInfo.JobLevel1);
            data.Set("jobLv2", role.JobTrialInfo.JobLevel2);
            data.Set("jobLv3", role.JobTrialInfo.JobLevel3);
            data.Set("jobLv4", role.JobTrialInfo.JobLevel4);
            FigureInfo f = role.Figure;
            data.Set("lastLogin", f.LastOnlineTime);
            data.Set("lastLogout", f.LastOfflineTime);
            data.Set("onlineTime", f.TotalOnlineTime);
            ChargeData c = role.Charge;
            data.Set("money", c.Voucher);
            data.Set("paySum", c.TotalCharged);
            data.Set("payCash", c.RealCharged);
            data.Set("payFake", c.FakeCharged);
            data.Set("vipLevel", c.Level);
            data.Set("time", DateMgr.Local.Now);
            return data;
        }

        /// <summary>
        /// Base for events with no role, such as online counts, guild snapshots and ranks: only
        /// server id, name and time.
        /// </summary>
        private static DData Acquire(int capacity)
        {
            DData data = new DData(3 + capacity);
            data.Set("serverId", App.DistId);
            data.Set("serverName", App.Name);
            data.Set("time", DateMgr.Local.Now);
            return data;
        }

        // 当前进度(区分章和关)150章尾关卡 vs 151章首关卡 => 150050 vs 151001
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static int GetBattleLevel(PlayerProfile profile)
        {
            return GetBattleLevel(profile.BattleChapter, profile.BattleLevel);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static int GetBattleLevel(int chapter, int level)
        {
            return chapter * 1000 + level;
        }

        /// <summary>
        /// Hands the record to the executor instead of calling DA here. Inside the queued work the
        /// component and DA are fetched again, so a record queued before Unload clears DA is
        /// dropped quietly.
        /// </summary>
        private static void Track(string eventName, DData data)
        {
            Executor.I.Dispatch(() =>
            {
                var c = SingleComponent<DataPlatformComponent>.Instance?.DA;
                // The closure captures data by reference, so the builder must not reuse or change
                // the record after Track; each Log method makes a new one.
                c?.Track(eventName, data);
            }, "DataPlatformComponent");
        }

        /// <summary>
        /// Same queuing as Track, but calls DA.UserSet for user snapshot records.
        /// </summary>
        private static void UserSet(DData data)
        {
            Executor.I.Dispatch(() =>
            {
                var c = SingleComponent<DataPlatformComponent>.Instance?.DA;
                c?.UserSet(data);
            }, "DataPlatformComponent");
        }

        /// <summary>
        /// Periodic scanner callback. Because this file defines ENABLE_DASYSTEM, the conditional
        /// LogOnline call is compiled in here.
        /// </summary>
        private static void Scan(this DataPlatformComponent self)
        {
            LogOnline();
        }
    }
}
