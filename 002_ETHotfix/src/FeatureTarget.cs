namespace ETHotfix
{
    /// <summary>
    /// Who a feature (attribute change) is applied to. Numbered in order: a guess, nothing in the code shows the numbers.
    /// </summary>
    public enum FeatureTarget
    {
        BindEnemyTeam = 0,
        BindTarget = 1,
        BindTeam = 2,
        ETeam = 3,
        Self = 4,
        SelfReset = 5,
        ThisUnit = 6,
    }
}
