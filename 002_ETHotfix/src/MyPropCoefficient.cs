namespace ETHotfix
{
    /// <summary>
    /// The group a battle field puts a camp's base bonus in (RefreshCampBasePlus: blessing, erosion).
    /// The number is a guess, clear of the other group ids.
    /// </summary>
    public enum MyPropCoefficient
    {
        Last = 221,
    }
}
