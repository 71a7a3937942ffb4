/*
 * Checks whether a boss theme fight may start, returning an error key string when it may not or
 * null when it may.
 */
using ETModel;

namespace ETHotfix
{
    public static partial class ThemeComponentSystem
    {
        public static string CheckThemeBossStart(this ThemeComponent self, ThemeBoss theme, bool isSweep)
        {
            // A missing theme and an expired theme both report the same key, and this is checked
            // before attempts.
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            var total = theme.GetMaxTimes();
            var used = theme.BattleUse;
            var leftTimes = total - used;
            if (leftTimes <= 0)
            {
                return "Daily_Boss_Challenged";
            }
            // Sweeping is refused while BossStep is zero or below, even when attempts remain.
            if (isSweep && theme.BossStep <= 0)
            {
                return "Daily_Boss_CantSweep";
            }
            return null;
        }
    }
}
