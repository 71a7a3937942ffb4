namespace ETHotfix
{
    /// <summary>
    /// Extra messages (Player.AddExtraMessage) the unit GM pages send after changing a unit.
    /// </summary>
    public enum ExtraMsgType
    {
        // UnitEx and CastleEx are the unit (30) and castle (31) refreshes PlayerExtension sends with the
        // castle's IID; UnitExp is the profile refresh (ExtraMessageType.PlayerProfile, where the unit
        // experience is kept); PartEx and HolyItemInfo are guessed.
        UnitEx = ExtraMessageType.Unit,
        CastleEx = 31,
        UnitExp = ExtraMessageType.PlayerProfile,
        PartEx = 123,
        HolyItemInfo = 124,
    }
}
