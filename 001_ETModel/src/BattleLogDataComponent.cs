namespace ETModel
{
    /// <summary>
    /// The server's battle logs: the dist's battle log data (logs themselves go to the Log
    /// database) and the timer of the daily cleanup.
    /// </summary>
    public class BattleLogDataComponent : SingleComponent<BattleLogDataComponent>
    {
        public BattleLogData Data;

        public long CleanupTimer;

        public BattleLogDataContainer Container => Data?.Container;

        protected override void OnDisposed()
        {
            TimerComponent.Instance?.Remove(CleanupTimer);
            CleanupTimer = 0;
            Data = null;
            base.OnDisposed();
        }
    }
}
