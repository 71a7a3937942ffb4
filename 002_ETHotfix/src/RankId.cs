namespace ETHotfix
{
    /// <summary>
    /// Rank ids (Api.Rank) of the role power ranks.
    /// </summary>
    public static class RankId
    {
        // Guessed from the callers.
        public const int Power = 1;
        public const int ZonePower = 2;
        public const int HeroPower = 3;
        public const int HeroPowerOther = 4;
        public const int HeroPower_Max = 5;
        public const int ZoneHeroPower = 6;
    }
}
