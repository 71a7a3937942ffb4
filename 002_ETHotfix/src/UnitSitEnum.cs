namespace ETHotfix
{
    /// <summary>
    /// A unit's site: Sky is the air (2), as UnitData.Site counts it; the number a guess.
    /// </summary>
    public enum UnitSitEnum
    {
        Sky = 2,
    }
}
