namespace ETHotfix
{
    /// <summary>
    /// Extra messages (Player.AddExtraMessage) that ask the client to reload a part of a unit.
    /// </summary>
    public static class SyncType
    {
        // Guessed: after ClientEx's numbers (101-118), which leave the numbered calls' 5-93 clear.
        public const int Equip_DemandReload = 119;
    }
}
