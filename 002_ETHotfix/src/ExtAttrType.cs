namespace ETHotfix
{
    /// <summary>
    /// The extra attribute kinds a unit can match (summon, land/air, close/remote attack). Numbered in order: a guess, nothing in the code shows the numbers.
    /// </summary>
    public enum ExtAttrType
    {
        None = 0,
        AtkKind_Close = 1,
        AtkKind_Remote = 2,
        SP_Summon = 3,
        US_Air = 4,
        US_Land = 5,
    }
}
