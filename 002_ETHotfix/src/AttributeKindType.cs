namespace ETHotfix
{
    /// <summary>
    /// Group kinds of bonuses keyed by a config row (AttrType.BuildKey's kind): the race bonus
    /// (UnitRaceBonusConfig). The number is a guess, clear of the other group ids.
    /// </summary>
    public static class AttributeKindType
    {
        public const int Race = 241;
    }
}
