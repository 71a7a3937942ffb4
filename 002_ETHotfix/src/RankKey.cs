namespace ETHotfix
{
    /// <summary>
    /// The rank types the daily boss fills (Api.Rank).
    /// </summary>
    public static class RankKey
    {
        // RankingDailyBoss's and ZoneRankingDailyBoss's Type.
        public const int DailyBossFirst = 18;
        public const int ZoneBossFirst = ETModel.RankType.T1017_DailyBoss;
    }
}
