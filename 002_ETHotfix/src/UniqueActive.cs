namespace ETHotfix
{
    /// <summary>
    /// The operations of the daily boss log (DA.LogDailyBoss optType).
    /// </summary>
    public static class UniqueActive
    {
        // DA.DoLogBoss's: 500 a fight (its damage given), 501 a sweep (the best damage logged).
        public const int DailyBossBattle = 500;
        public const int DailyBossSweep = 501;
    }
}
