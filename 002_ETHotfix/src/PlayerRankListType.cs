namespace ETHotfix
{
    /// <summary>
    /// Zone messages (Api.Zone.PostDefaultZone) that post a player rank score.
    /// </summary>
    public static class PlayerRankListType
    {
        // Guessed from the callers.
        public const int DiceMap = 2;
    }
}
