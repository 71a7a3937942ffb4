/*
 * Holds the analytics client and a scanner for callers, and returns the current local time as a
 * standard-format string.
 */
using System.Runtime.CompilerServices;
using ThinkingData.Analytics;

namespace ETModel
{
    public class ThinkingDataComponent : SingleComponent<ThinkingDataComponent>
    {
        public TDAnalytics TA;
        public Scanner Scanner;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public string Now()
        {
            return DateMgr.Local.NowStdFormat;
        }
    }
}
