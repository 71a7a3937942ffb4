namespace ETHotfix
{
    /// <summary>
    /// The group a battle field puts the enemies' increase rate in (RefreshCampBasePlus). The number
    /// is a guess, clear of the other group ids.
    /// </summary>
    public enum UnitProperty
    {
        IncreaseRate = 222,
    }
}
