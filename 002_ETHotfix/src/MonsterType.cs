namespace ETHotfix
{
    /// <summary>
    /// The rank of a monster unit. Numbered in order: a guess, nothing in the code shows the numbers.
    /// </summary>
    public enum MonsterType
    {
        Boss = 0,
        Elite = 1,
        NLand = 2,
        Orchin = 3,
        ShowBoss = 4,
    }
}
