/*
 * Daily and weekly resets for zone dan data, a fixed free-battle cap, a tiered diamond price for
 * extra battles, and a season-window check on the game clock.
 */
using ETModel;

namespace ETHotfix
{
    public static class ZoneDanInfoExtension
    {

        //每日更新
        public static void UpdateDaily(this ZoneDanInfo self)
        {
            //挑战次数需要重置
            self.BattleCount = 0;
            // The daily reset zeroes the battle and win counts, then clears worship and daily
            // reward state.
            self.WinCount = 0;
            self.ClearWorship();
            self.ClearDailyReward();
        }

        public static void UpdateWeekly(this ZoneDanInfo self)
        {
            // The weekly reset clears the best rank and horn wins, and clears rank rewards with an
            // argument of 30.
            self.MaxRankId = 0;
            self.HornWinTimes = 0;
            self.ClearRankReward(30);
        }

        /// <summary>
        /// 获取最大替补挑战次数
        /// </summary>
        public static int GetMaxFreeBattleNum(this ZoneDanInfo self)
        {
            // The cap is a fixed 5 that does not depend on the player's state.
            return 5;
        }

        /// <summary>
        /// 获取
        /// </summary>
        public static int GetBuyBattleNumDiamond(this ZoneDanInfo self)
        {
            // Picks the first tier whose threshold is above BattleCount, or the last tier when
            // none is. For example, thresholds {5, 10} with prices {20, 50} charge 20 at 3
            // battles, 50 at 7 battles and 50 at 12 battles. The price array must be at least as
            // long as the threshold array.
            int index = 0;
            for (int i = 0; i < CommonConfig.ZoneDanWorBattleNum.Length; i ++)
            {
                index = i;
                if (self.BattleCount < CommonConfig.ZoneDanWorBattleNum[i])
                {
                    break;
                }
            }
            return CommonConfig.ZoneDanWorBattleDiamond[index];
        }

        /// <summary>
        /// 是否在赛季持续期间
        /// </summary>
        public static bool InSeason()
        {
            long now = DateMgr.Game.Now;
            long weekOpen = DateMgr.Game.GetWeekStartTime();
            //周期为 周一到周六 需要去除7天的一天不存在的情况
            long weekClose = weekOpen + 604800L - 86400L - 600L;//加10分钟防止一瞬间未开放的情况
            // The window is open from the week start until 600 seconds before the end of its sixth
            // day. Both ends are inclusive.
            if (now < weekOpen || now > weekClose)
            {
                return false;
            }
            return true;
        }
    }
}
