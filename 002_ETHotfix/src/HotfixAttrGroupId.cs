namespace ETHotfix
{
    /// <summary>
    /// The group a summon's attributes from its master go in. The number is a guess, clear of the other group ids.
    /// </summary>
    public enum HotfixAttrGroupId
    {
        Summon = 231,
    }
}
