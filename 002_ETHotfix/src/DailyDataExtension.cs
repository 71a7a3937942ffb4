/*
 * Moves a player's daily data to a new local day. Update compares the local day number of time
 * with the stored Day, or goes ahead anyway when forced. It calls the domain's PreUpdateDaily
 * while the old day and values are still in place, then stores the new day and removes every key
 * except "day".
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The daily data's new day: as WeeklyDataExtension does for the week, only "day" is kept.
    /// </summary>
    public static class DailyDataExtension
    {
        private static string[] s_NoClearKeys = new string[]
        {
            "day",
        };

        public static bool Update(this DailyData daily, long time, bool force = false)
        {
            int day = DateMgr.Game.GetLocalDay(time);
            if (day != daily.Day || force)
            {
                daily.Domain.PreUpdateDaily(daily, day);
                daily.Day = day;
                daily.ClearDatas();
                return true;
            }
            return false;
        }

        private static void ClearDatas(this DailyData daily)
        {
            // The keys are copied into a list first, so that removing entries does not change the
            // collection being enumerated.
            List<string> keys = new List<string>(daily.GetReadOnlyData().Keys);
            foreach (string s in s_NoClearKeys)
            {
                keys.Remove(s);
            }
            foreach (string key in keys)
            {
                daily.Remove(key);
            }
        }
    }
}
