/*
 * Runs a real-PvP cup battle in which each side is weakened by its win streak. The streaks come
 * from OnConfig (an int[] of own streak, then enemy streak) or from FillData. OnEnterBattle logs
 * them, lets the base set up, then scales each camp's base stats by 100 minus the configured Attr
 * for its streak. OverBattle logs one side's team cache and the elapsed time, and full quick
 * exports embed the whole log.
 */
using ETModel;

namespace ETHotfix
{
    public class LegionCupBattleField : PlayerBattleField
    {
        public override BattleType BattleType => BattleType.LegionCup;

        public override TeamType TeamType => TeamType.Ladder;

        public override bool CloseTacticsSet => true;


        public override bool IsRealPvp => true;


        /// <summary>
        /// 己方连胜
        /// </summary>
        public int LC_WinTimes1 { get; private set; }

        /// <summary>
        /// 对方连胜
        /// </summary>
        public int LC_WinTimes2 { get; private set; }



        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnConfig(object args)
        {
            if (args != null)
            {
                // The cast fails if args is not an int[], and the array needs at least two
                // entries.
                var param = (int[])args;
                LC_WinTimes1 = param[0];
                LC_WinTimes2 = param[1];
            }
        }


        protected override void OnEnterBattle()
        {
            FillLogDb.SetInt("win1", LC_WinTimes1);
            FillLogDb.SetInt("win2", LC_WinTimes2);
            base.OnEnterBattle();
            SubPlayerAttr();
            SubEnemyAttr();
            BattleTime = 180;
        }


        public override void OverBattle()
        {
            // A win logs the player's team cache; a loss logs the enemy's.
            if (IsWin)
            {
                FillLogDb.SetData("teamcache", GetTeamCache(isFoe: false));
            }
            else
            {
                FillLogDb.SetData("eteamcache", GetTeamCache(isFoe: true));
            }
            // Elapsed time is the frame counter converted to time.
            FillLogDb.SetFloat("CostTime", BattleHelper.Frame2Time(FrameTimer.FrameCount));
            base.OverBattle();
        }


        public override void FillData(DData data)
        {
            base.FillData(data);
            LC_WinTimes1 = data.QueryInt("win1");
            LC_WinTimes2 = data.QueryInt("win2");
        }

        public override DData ExportQuickData(bool isFull = true)
        {
            var cache = base.ExportQuickData(isFull);
            if (isFull)
            {
                // Full exports carry FillLogDb under "fill".
                cache.SetData("fill", FillLogDb);
            }
            return cache;
        }

        //抑制玩家属性
        void SubPlayerAttr()
        {
            // A streak of 0 or less leaves stats untouched.
            if (LC_WinTimes1 > 0)
            {
                var winAttr = LegionCupWinTimesAttrConfigCategory.Instance.Get(LC_WinTimes1);
                // Streaks beyond the highest config id use the top entry. A missing id at or below
                // MaxId is logged as an error and skipped.
                if (winAttr == null && LC_WinTimes1 > LegionCupWinTimesAttrConfigCategory.Instance.MaxId)
                {
                    winAttr = LegionCupWinTimesAttrConfigCategory.Instance.GetMax();
                }

                if (winAttr == null)
                {
                    Log.Error($"不存在的军团争霸属性等级{LC_WinTimes1}");
                    return;
                }

                if (winAttr.Attr == 0)
                {
                    return;
                }

                // Example: Attr 15 passes 85 as the camp's base plus value; Attr 0 has already
                // returned above.
                var result = 100.Fix64() - winAttr.Attr;
                RefreshCampBasePlus(BattleCamp.Player, result, 37);
            }
        }

        /// <summary>
        /// Follows the same rules as SubPlayerAttr, applied to the enemy camp with LC_WinTimes2.
        /// </summary>
        void SubEnemyAttr()
        {
            if (LC_WinTimes2 > 0)
            {
                var winAttr = LegionCupWinTimesAttrConfigCategory.Instance.Get(LC_WinTimes2);
                if (winAttr == null && LC_WinTimes2 > LegionCupWinTimesAttrConfigCategory.Instance.MaxId)
                {
                    winAttr = LegionCupWinTimesAttrConfigCategory.Instance.GetMax();
                }

                if (winAttr == null)
                {
                    Log.Error($"不存在的军团战扫荡等级{LC_WinTimes2}");
                    return;
                }

                if (winAttr.Attr == 0)
                {
                    return;
                }

                var result = 100.Fix64() - winAttr.Attr;
                RefreshCampBasePlus(BattleCamp.Enemy, result, 37);
            }
        }
    }
}
