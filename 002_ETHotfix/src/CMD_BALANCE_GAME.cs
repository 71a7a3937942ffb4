/*
 * Settles a normal-mode stage battle reported by the client and pays out its results.
 * ProcessCommand checks that the reported level is the player's current one. It then gets the
 * battle record, either from the stored jump battle or from BattleHelper.QueryBattle, and logs it.
 * It drops the live battle before handing off to BalanceBattle. BalanceBattle changes profile
 * counters, grants the stage rewards, moves BattleLevel forward by one on a win and runs the
 * unlock checks. Its response is then filled with the bonus export and flags.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CMD_BALANCE_GAME : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 5003;
        }
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // isWin and isJump come from the client. isJump only chooses where the battle record
            // is read from.
            bool isWin = args.QueryBoolean("isWin");
            int level = args.QueryInt("level");
            // The chapter is captured here, before BalanceBattle can move the profile on.
            // Recording, logging and rewards all use the chapter the battle was fought in.
            int chapter = player.Profile.BattleChapter;
            BattleType battleType = BattleType.Normal;

            // A report for any level other than the profile's current BattleLevel is refused
            // before any state changes. This stops a stale or repeated settle from paying twice.
            if (level != player.Role.Profile.BattleLevel)
            {
                return ResponseUtil.CommonError(ErrType.Battle_NotMatch);
            }

            // The team snapshot is taken before RemoveBattle. It is only echoed back on a win past
            // chapter 2 when Define.CheckTeam is set.
            DData playerTeam = player.GetBattleTeam(battleType);
            bool isJump = args.QueryBoolean("isJump");
            // A jump battle reuses the record stored for this battle type. When nothing is stored,
            // control falls into the normal query branch as if isJump were false.
            var result = isJump ? player.GetBattleDb(battleType) : null;
            long power = 0;
            if (result == null)
            {
                power = args.QueryLong("power");
                // A non-null result that is not a success code is passed back as the error. A
                // success result becomes the record used below.
                result = await BattleHelper.QueryBattle(battleType, player, args);
                if (result != null && !ErrType.IsSuccess(result))
                {
                    return player.CommonError(battleType, result);
                }
            }
            else
            {
                // For a stored record, power is read from the nested team.team.Power field,
                // defaulting to 0. player.MaxPower is used only when the team data is absent.
                power = result.QueryData("team")?.QueryData("team")?.QueryLong("Power", 0) ?? player.MaxPower;
            }

            if (isWin)
            {
                SingleComponent<BattleRecordComponent>.Instance.RecordNormal(player, chapter, level, result, power);
            }
            // The client's stat block is copied in only when the record has none, so a server-side
            // stat is never overwritten.
            if (result.QueryData("stat") == null)
            {
                result.SetData("stat", args.QueryData("stat"));
            }
            int killenemy = result.QueryInt("killenemy");
            SingleComponent<LogRecordComponent>.Instance.Record("p4", player.Guid, chapter, player.Profile.BattleLevel, isWin, result.ToRedisX());

            // The live battle and the main-team hook battles are cleared before rewards. After
            // this point the seed check in the jump command no longer matches this battle.
            player.RemoveBattle(battleType);
            player.HookBattles.Get((int)TeamType.Main)?.Clear();

            DA.LogBattleChapter(player, chapter, level, isWin, args);
            var response = await BalanceBattle(player, isWin, chapter, level, killenemy);
            var bonus = player.Role.ExportBonus();
            response.Set("bonus", bonus);
            response.Set("isWin", isWin);
            response.Set("isJump", isJump);
            if (isWin && player.Profile.BattleChapter > 2 && Define.CheckTeam)
            {
                response.Set("team", playerTeam);
                response.Set("sver", BattleMgr.FVersion);
            }

            return response;
        }

        /// <summary>
        /// Applies the outcome to the player and returns a response that may hold an unlockList. A
        /// win resets ChapterFailTimes and stamps LastChapterPassTime. A loss increments
        /// ChapterFailTimes. Both outcomes add record 1003 and daily-task progress 2 by one.
        /// </summary>
        public static async ETTask<DData> BalanceBattle(Player player, bool isWin, int chapter, int level, int killenemy)
        {
            var response = new DData();
            if (isWin)
            {
                player.Role.SerProfile.LastChapterPassTime = DateMgr.Game.Now;
                player.Role.SerProfile.ChapterFailTimes = 0;
            }
            else
            {
                player.Role.SerProfile.ChapterFailTimes++;
            }
            if (isWin)
            {
                int gold = 0, exp = 0, unitExp = 0;

                #region 数值统计
                var bossDetail = SingleComponent<LevelHelper>.Instance.GetLevelBossDetails(chapter, level);
                int bossNum = 0;
                // bossNum sums Num over every boss entry, and record 1506 is added once per entry
                // with its UnitID. For example, two entries with Num 1 and 2 give bossNum 3 and
                // two records.
                for (int i = 0; i < bossDetail.Count; i++)
                {
                    bossNum += bossDetail[i].Num;
                    player.AddRecord(1506, bossDetail[i].UnitID);
                }

                if (bossNum > 0)
                {
                    player.AddGlobalAttrRecord(GlobalAttrRequire.KillBoss, bossNum);
                }

                player.AddGlobalAttrRecord(GlobalAttrRequire.KillMonster, killenemy);

                #endregion

                #region 发奖阶段
                // Base gold and exp come from the level config and pass through the player's
                // GetPassLevel adjusters. unitExp is used unadjusted. Each reward is granted only
                // when its final value is above zero.
                gold = SingleComponent<LevelHelper>.Instance.GetLevelGold(chapter, level);
                exp = SingleComponent<LevelHelper>.Instance.GetLevelExp(chapter, level);
                unitExp = SingleComponent<LevelHelper>.Instance.GetLevelUnitExp(chapter, level);
                gold = player.GetPassLevelGold(gold);
                exp = player.GetPassLevelExp(exp);
                //额外奖励
                BonusExt(player, chapter, level);
                if (exp > 0)
                {
                    player.AddExp(exp, "关卡结算");
                }
                if (unitExp > 0)
                {
                    player.AddUnitExp(unitExp, "关卡结算");
                }
                if (gold > 0)
                {
                    player.AddGold(gold, "关卡结算");
                }
                int killCount = 0;
                // killCount sums Num over every detail of the level config. Details that GetDetail
                // cannot resolve add nothing.
                var levelConfig = SingleComponent<LevelHelper>.Instance.GetLevel(player.Role.Profile.BattleChapter, level);
                foreach (var item in levelConfig.Detail)
                {
                    var detail = SingleComponent<LevelHelper>.Instance.GetDetail(player.Role.Profile.BattleChapter, item);
                    if (detail != null)
                    {
                        killCount += detail.Num;
                    }
                }

                player.GiveBonus(1271, 50, "关卡结算");
                player.AddRecord(1025, killCount);
                int currenLevel = player.Profile.BattleLevel;
                // OnTutorial runs before the increment below, so it sees the level just cleared
                // rather than the next one.
                OnTutorial(player);
                currenLevel++;
                // The stage moves forward by one here. The next start or settle command must use
                // this new BattleLevel.
                PlayerProfileSystem.SetBattleLevel(player.Profile, currenLevel);
                player.Role.AddChargeBuffTimes(TeamType.Main);
                player.Role.AddChargeBuff2Times(1);
                //解锁
                List<int> unlockList = new List<int>();
                // Unlock groups are checked in the order 5, 4, 3, and their results are joined in
                // that order. The key is only sent when at least one id was unlocked.
                var list = await SingleComponent<UnlockHelper>.Instance.DoUnlock(player, 5);
                if (list != null)
                {
                    unlockList.AddRange(list);
                }
                list = await SingleComponent<UnlockHelper>.Instance.DoUnlock(player, 4);
                if (list != null)
                {
                    unlockList.AddRange(list);
                }
                list = await SingleComponent<UnlockHelper>.Instance.DoUnlock(player, 3);
                if (list != null)
                {
                    unlockList.AddRange(list);
                }

                if (unlockList.Count > 0)
                {
                    response.Set("unlockList", unlockList);
                }

                player.Lodes.TryUnlockLode();
                #endregion
            }
            else
            {
                SingleComponent<GiftPackComponent>.Instance.TryPushFirstBattleFail(player.Role);
                // On a loss, a gift push is tried and the battle level cache is updated with 30
                // and false.
                player.Role.UpdateBattleLevelCache(30, false);
            }
            player.AddRecord(1003, 1);
            player.Role.AddDailyTaskProg(2, 1);
            return response;
        }

        /// <summary>
        /// Grants every extra item the level config lists for this chapter and level. A null or
        /// empty list grants nothing.
        /// </summary>
        private static void BonusExt(Player player, int chapter, int level)
        {
            var items = SingleComponent<LevelHelper>.Instance.GetExtItems(chapter, level);
            if (items != null && items.Count > 0)
            {
                foreach (var ext in items)
                {
                    player.Role.GiveBonus(ext.ItemId, ext.Amount, "关卡结算");
                }
            }
        }

        /// <summary>
        /// Gives one-off guide rewards on clearing specific stages of chapter 1. Clearing 1-1 adds
        /// unit 13002. Clearing 1-15 gives one item 40501, but only when the player holds none, so
        /// repeating that stage gives no second copy.
        /// </summary>
        private static void OnTutorial(Player player)
        {
            int oldChapter = player.Role.Profile.BattleChapter;
            int oldLevel = player.Role.Profile.BattleLevel;
            if (oldChapter == 1 && oldLevel == 1)
            {
                player.AddUnit(13002, "指引");
                return;
            }
            if (oldChapter == 1 && oldLevel == 15)
            {
                int itemId = 40501;
                if (player.GetItemNum(itemId) == 0)
                {
                    player.GiveBonus(itemId, 1, "指引");
                }
                return;
            }
        }
    }
}
