using ETModel;

namespace ETHotfix
{
    public static partial class ZoneDanComponentSystem
    {
        /// <summary>
        /// Starts the week's timer from the schedule (ZoneDanConfig) and resumes it after the state
        /// the profile last recorded in the loop it began (a loop gone by: from the current loop's
        /// begin), so a restart neither repeats nor skips a step of the running week.
        /// </summary>
        private static void CreateTimer(this ZoneDanComponent self)
        {
            self.Timer?.Dispose();
            self.Timer = ZoneDanConfig.CreateTimer();
            self.Timer.SetHandler(t => self.OnTimer(t)).ConfigSkipLoop(true).Start(self.Data.Profile.Version, self.Data.Profile.State);
        }
    }
}
