using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The monthly data's new month: as WeeklyDataExtension does for the week, only "time" (when it
    /// was last brought up to date, a guess: no file shows what marks the month) is kept.
    /// </summary>
    public static class MonthlyDataExtension
    {
        private static string[] s_NoClearKeys = new string[]
        {
            "time",
        };

        public static bool Update(this MonthlyData monthly, long time, bool force = false)
        {
            if (DateMgr.Game.GetMonthStartTime(monthly.Time) != DateMgr.Game.GetMonthStartTime(time) || force)
            {
                monthly.Time = time;
                monthly.ClearDatas();
                return true;
            }
            return false;
        }

        private static void ClearDatas(this MonthlyData monthly)
        {
            List<string> keys = new List<string>(monthly.GetReadOnlyData().Keys);
            foreach (string s in s_NoClearKeys)
            {
                keys.Remove(s);
            }
            foreach (string key in keys)
            {
                monthly.Remove(key);
            }
        }
    }
}
