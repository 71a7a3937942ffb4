using ETModel;

namespace ETHotfix
{
    public static partial class ZoneDestinyArenaCupComponentSystem
    {
        /// <summary>
        /// Starts the season's timer at startTime and resumes it after the state the profile last
        /// recorded (0: from the season's begin), so the phases missed while the server was down
        /// still run.
        /// </summary>
        private static void CreateTimer(this ZoneDestinyArenaCupComponent self, long startTime)
        {
            self.Timer?.Dispose();
            self.Timer = ZoneDestinyArenaCupConfig.CreateTimer(startTime);
            self.Timer.SetHandler(t => self.OnTimer(t)).Start(startTime, self.Data.Profile.State);
        }
    }
}
