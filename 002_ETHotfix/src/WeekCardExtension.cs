using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 周卡: a week card (ThemeWeekCardConfig, by the item's ClassId) is an item of its own in the
    /// bag, one per card, keeping the day it was got (ITEM_WEEK_CARD pays its days from it). The
    /// data key is guessed.
    /// </summary>
    public static class WeekCardExtension
    {
        private const string StartDayKey = "wcs";
        private const string ClaimedDaysKey = "wct"; // guessed, as StartDayKey

        /// <summary>
        /// The day of the card's week today is: 1 the day it was got.
        /// </summary>
        public static int GetWeekCardDayIndex(this ItemEns self)
        {
            int start = self.GetInt(StartDayKey, 0);
            return (DateMgr.Game.GetDayStartTime() - start) / DateMgr.DayS + 1;
        }

        /// <summary>
        /// The last day of the card's week paid (0 before the first claim).
        /// </summary>
        public static int GetWeekCardTimes(this ItemEns self)
        {
            return self.GetInt(ClaimedDaysKey, 0);
        }

        public static void SetWeekCardTimes(this ItemEns self, int day)
        {
            self.SetInt(ClaimedDaysKey, day);
        }

        /// <summary>
        /// Puts amount week cards in the bag, each its own entry starting today.
        /// </summary>
        public static void AddWeekCard(this Role role, int classId, int amount, string logFrom, int magicType = 0)
        {
            if (amount <= 0)
            {
                return;
            }
            int today = DateMgr.Game.GetDayStartTime();
            for (int i = 0; i < amount; i++)
            {
                role.Items.Add(role.BuildGUID(), new DData("ClassId", classId, DataKey.Num, 1, StartDayKey, today));
            }
            role.AddReward(classId, amount, magicType);
            LogUtil.LogItem(role, classId, role.GetItemNum(classId), amount, logFrom, true);
        }
    }
}
