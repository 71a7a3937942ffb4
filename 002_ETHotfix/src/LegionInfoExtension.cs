using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 行会个人数据: the day's and the week's resets of the counts the legion commands keep.
    /// </summary>
    public static partial class LegionInfoExtension
    {
        /// <summary>
        /// The day's counts start over: boss challenges and buys, aid requests, red packets sent,
        /// the daily shop's bargain and buy, and the donations of every kind.
        /// </summary>
        public static void UpdateDaily(this LegionInfo self)
        {
            self.LegionBossTimes = 0;
            self.LegionBossBuyTimes = 0;
            self.FreeAidTimes = 0;
            self.DiamondAidTimes = 0;
            self.DailyRedPacketCount = 0;
            self.DailyRedPacketDiamond = 0;
            self.DailyShopBargain = false;
            self.DailyShopBuy = false;
            self.ResetDonateTimes(LegionDonateCostConfigCategory.Instance.MaxId);
        }

        /// <summary>
        /// The week's aid wins and the aid goals claimed on them start over.
        /// </summary>
        public static void UpdateWeekly(this LegionInfo self)
        {
            self.WeeklyAidTimes = 0;
            self.ResetAidAchieve(LegionAidAchieveConfigCategory.Instance.MaxId);
        }
    }
}
