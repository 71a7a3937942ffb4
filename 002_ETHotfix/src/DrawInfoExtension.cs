/*
 * Tracks a guarantee counter for diamond draws. DiamondTotalTimes counts draws, and
 * DiamondNextGuardTimes is the total at which the next guarantee triggers. ResetDiamondGuardTimes
 * draws a new threshold from the first, second or normal range, depending on DiamondDrawTimes.
 */
using ETModel;

namespace ETHotfix
{
    public static class DrawInfoExtension
    {
        public static bool GetAccuRaceNormal(this DrawInfo self)
        {
            return self.GetBoolean("p37", false);
        }
        public static void SetAccuRaceNormal(this DrawInfo self, bool value)
        {
            self.SetBoolean("p37", value);
        }
        public static int GetDiamondGuardTimes(this DrawInfo self)
        {
            // The first threshold is seeded lazily before any draw, so this getter can write
            // state.
            if (self.DiamondDrawTimes <= 0 && self.DiamondNextGuardTimes <= 0)
            {
                self.DiamondNextGuardTimes = RandomX.I.Select(CommonConfig.ThemeDrawDiamondFirst[0], CommonConfig.ThemeDrawDiamondFirst[1]);
            }
            return self.DiamondNextGuardTimes;
        }
        public static void ResetDiamondGuardTimes(this DrawInfo self)
        {
            self.DiamondDrawTimes += 1;
            int interval = 0;
            // DiamondDrawTimes has just been incremented, so this branch runs only if it was
            // negative before. A value of 1 picks the second range.
            if (self.DiamondDrawTimes <= 0 && self.DiamondNextGuardTimes <= 0)
            {
                interval += RandomX.I.Select(CommonConfig.ThemeDrawDiamondFirst[0], CommonConfig.ThemeDrawDiamondFirst[1]);
            }
            else if (self.DiamondDrawTimes == 1)
            {
                interval += RandomX.I.Select(CommonConfig.ThemeDrawDiamondSecond[0], CommonConfig.ThemeDrawDiamondSecond[1]);
            }
            else
            {
                interval += RandomX.I.Select(CommonConfig.ThemeDrawDiamondNormal[0], CommonConfig.ThemeDrawDiamondNormal[1]);
            }

            // The new threshold is relative to the current total; for example, a total of 40 with
            // an interval of 15 sets the next guarantee at 55.
            self.DiamondNextGuardTimes = self.DiamondTotalTimes + interval;
        }
        public static void AddDiamondTotalTimes(this DrawInfo self, int times = 1)
        {
            self.DiamondTotalTimes += times;
        }
        public static bool CheckDiamondGuard(this DrawInfo self)
        {
            return self.DiamondTotalTimes >= self.GetDiamondGuardTimes();
        }
    }
}
