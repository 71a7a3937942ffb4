using ETModel;

namespace ETHotfix
{
    public static partial class LegionWarComponentSystem
    {
        /// <summary>
        /// After a hotfix reload the week's timer calls the reloaded OnTimer.
        /// </summary>
        public static void Load(this LegionWarComponent self)
        {
            self.Timer?.SetHandler(t => self.OnTimer(t));
        }

        /// <summary>
        /// Starts the week's timer from the schedule (LegionWarConfig); nodes already gone this week are skipped.
        /// </summary>
        private static void CreateTimer(this LegionWarComponent self)
        {
            self.Timer?.Dispose();
            self.Timer = LegionWarConfig.CreateTimer();
            self.Timer.SetHandler(t => self.OnTimer(t)).ConfigSkipLoop(true).ConfigSkipNode().Start();
        }
    }
}
