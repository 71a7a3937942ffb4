namespace ETHotfix
{
    /// <summary>
    /// Options a role unlocks (UnlockConfig ids, checked with Role.IsUnlock).
    /// </summary>
    public enum OptionUnlockType
    {
        // The server's ranking boards (ARankHandler.CheckRule), opened by DoUnlock's case 11 (its
        // case 12 opens the zone's boards, which AZoneRankHandler.CheckRule checks).
        Rank = 11,
    }
}
