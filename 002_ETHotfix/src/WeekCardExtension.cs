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
