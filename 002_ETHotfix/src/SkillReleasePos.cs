namespace ETHotfix
{
    /// <summary>
    /// Where a skill is released. Numbered in order: a guess, nothing in the code shows the numbers.
    /// </summary>
    public enum SkillReleasePos
    {
        AirFar = 0,
        AirNear = 1,
        AireMore = 2,
        Castle = 3,
        Center = 4,
        Custom = 5,
        EnemyCastle = 6,
        Far = 7,
        FightEdge = 8,
        LandFar = 9,
        LandMore = 10,
        LandNear = 11,
        Near = 12,
        NearLand = 13,
        Self = 14,
        SiteMore = 15,
        Target = 16,
        UnitMore = 17,
        UnitMoreLand = 18,
        WorldCenter = 19,
    }
}
