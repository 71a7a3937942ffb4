namespace ETHotfix
{
    /// <summary>
    /// Zone messages (Api.Zone.PostZones) that add to a zone rank.
    /// </summary>
    public static class AddZoneRankFlag
    {
        // Guessed from the callers.
        public const int Type = 1;
    }
}
