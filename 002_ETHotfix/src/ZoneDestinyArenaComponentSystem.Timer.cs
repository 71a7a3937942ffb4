using ETModel;

namespace ETHotfix
{
    public static partial class ZoneDestinyArenaComponentSystem
    {
        /// <summary>
        /// After a hotfix reload the season's timer calls the reloaded OnTimer.
        /// </summary>
        public static void Load(this ZoneDestinyArenaComponent self)
        {
            self.Timer?.SetHandler(t => self.OnTimer(t));
        }

        /// <summary>
        /// Starts the season's timer from the schedule (DestinyArenaConfig); nodes already gone this
        /// season are skipped.
        /// </summary>
        private static void CreateTimer(this ZoneDestinyArenaComponent self)
        {
            self.Timer?.Dispose();
            self.Timer = DestinyArenaConfig.CreateTimer();
            self.Timer.SetHandler(t => self.OnTimer(t)).ConfigSkipLoop(true).ConfigSkipNode().Start();
        }
    }
}
