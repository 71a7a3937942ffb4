namespace ETModel
{
    /// <summary>
    /// 每日首领: the version (start time) of the daily boss round now running.
    /// </summary>
    public class DailyBossComponent : SingleComponent<DailyBossComponent>
    {
        public long Version;
    }
}
