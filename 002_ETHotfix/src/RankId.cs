namespace ETHotfix
{
    /// <summary>
    /// Rank ids (Api.Rank) of the role power ranks: the boards whose handlers serve them.
    /// </summary>
    public static class RankId
    {
        // 指挥官战力 (RankingPower, RankType.Power).
        public const int Power = 7;
        // 战区战力: the board the zone's readers name 1001 (ZoneRankingPower).
        public const int ZonePower = 1001;
        // The race boards: race n on HeroPower + n - 1 (RankingHero1-6), below HeroPower_Max; race 31 on 42 (RankingHero7).
        public const int HeroPower = 1;
        public const int HeroPowerOther = 42;
        public const int HeroPower_Max = 7;
        // 战区英雄战力 (ZoneRankingHeroPower): guessed, the number after the zone power board's.
        public const int ZoneHeroPower = 1002;
    }
}
