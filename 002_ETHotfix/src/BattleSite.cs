namespace ETHotfix
{
    /// <summary>
    /// Where on the field a unit stands: land 1 and air 2 as UnitData.Site counts them; the rest numbered on: a guess.
    /// </summary>
    public enum BattleSite
    {
        Land = 1,
        Air = 2,
        Mid = 3,
        Right = 4,
    }
}
