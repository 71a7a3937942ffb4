#if SERVER
using System.Collections.Generic;
#else
using System.Collections.Generic;
#endif
using ETModel;

namespace ETHotfix
{
    public static class WeeklyDataExtension
    {
        private static string[] s_NoClearKeys = new string[]
        {
            "week",
        };

        public static bool Update(this WeeklyData weekly, long time, bool force = false)
        {
            int week = DateMgr.Game.GetLocalWeek(time);
            if (week != weekly.Week || force)
            {
                weekly.PreUpdate();
                weekly.Week = week;
                weekly.ClearDatas();
                return true;
            }
            return false;
        }

        private static void PreUpdate(this WeeklyData weekly)
        {
            weekly.Domain.PreUpdateWeekly(weekly);
        }

        private static void ClearDatas(this WeeklyData weekly)
        {
            List<string> keys = weekly.MutableKeys;
            foreach (string s in s_NoClearKeys)
            {
                keys.Remove(s);
            }
            foreach (string key in keys)
            {
                weekly.Remove(key);
            }
        }
    }
}
