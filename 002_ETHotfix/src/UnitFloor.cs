namespace ETHotfix
{
    /// <summary>
    /// Where a unit stands: land 1 or air 2, as UnitData.Site counts them: a guess.
    /// </summary>
    public enum UnitFloor
    {
        None = 0,
        Land = 1,
        Air = 2,
    }
}
