using ETModel;

namespace ETHotfix
{
    public static class TrialTowerInfoExtension
    {
        /// <summary>
        /// The day's reset: the daily claims of both the single and the all-heroes tower start over.
        /// </summary>
        public static void OnDaily(this TrialTowerInfo self)
        {
            self.ResetDailyData(true);
            self.ResetDailyData(false);
        }
    }
}
