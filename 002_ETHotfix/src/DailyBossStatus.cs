namespace ETHotfix
{
    /// <summary>
    /// The daily boss log's operation of a fight's start (DA.LogDailyBoss optType).
    /// </summary>
    public enum DailyBossStatus
    {
        // Guessed, after UniqueActive's 500 (a fight) and 501 (a sweep).
        EVT_START = 502,
    }
}
