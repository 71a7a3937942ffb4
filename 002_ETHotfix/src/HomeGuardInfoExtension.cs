using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 家园守卫: the defence team in HomeGuardInfo.Slots (slot number -> { "iid": unit IID }; an
    /// emptied slot keeps { "iid": 0 }, as the slot swap leaves it) and the daily battle count.
    /// </summary>
    public static partial class HomeGuardInfoExtension
    {
        // The battles a day gives (a guess: the reset of the play, repair_data, restarts at 5).
        private const int DailyBattleNum = 5;

        public static void UpdateDaily(this HomeGuardInfo self)
        {
            self.BattleNum = DailyBattleNum;
        }

        public static bool InTeam(this HomeGuardInfo self, long iid)
        {
            return self.GetSlot(iid) != null;
        }

        /// <summary>
        /// 下阵: empties the unit's slot. The error key, or null (also when the unit is in no slot).
        /// </summary>
        public static string DownUnit(this HomeGuardInfo self, long iid)
        {
            string slot = self.GetSlot(iid);
            if (slot == null)
            {
                return null;
            }
            DData slots = self.Slots;
            slots.Set(slot, new DData { { "iid", 0 } });
            self.Slots = slots;
            return null;
        }

        private static string GetSlot(this HomeGuardInfo self, long iid)
        {
            DData slots = self.Slots;
            if (slots == null || iid == 0)
            {
                return null;
            }
            foreach (string key in slots.Keys)
            {
                if (slots.QueryData(key)?.QueryLong("iid") == iid)
                {
                    return key;
                }
            }
            return null;
        }
    }
}
