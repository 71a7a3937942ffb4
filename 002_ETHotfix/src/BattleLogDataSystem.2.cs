using ETModel;

namespace ETHotfix
{
    public static partial class BattleLogDataSystem
    {
        /// <summary>
        /// After a reload the cleanup timer is set again, so it calls the new code.
        /// </summary>
        public static void Load(this BattleLogDataComponent self)
        {
            StartCleanupScanner(self);
        }

        /// <summary>
        /// Sets the cleanup for the next 4:15; each cleanup sets the one of the day after.
        /// </summary>
        private static void StartCleanupScanner(BattleLogDataComponent self)
        {
            TimerComponent.Instance.Remove(self.CleanupTimer);
            self.CleanupTimer = TimerComponent.Instance.Delay(GetDelayToNextDaySeconds() * 1000L, () =>
            {
                if (self.IsDisposed)
                {
                    return;
                }
                self.CleanupExpiredLogs();
                StartCleanupScanner(self);
            });
        }
    }
}
