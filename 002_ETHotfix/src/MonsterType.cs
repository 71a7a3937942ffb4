namespace ETHotfix
{
    /// <summary>
    /// The rank of a monster unit; None (0) for a unit that is no monster (CharacterAttrLogic). Numbered in order: a guess, nothing in the code shows the numbers.
    /// </summary>
    public enum MonsterType
    {
        None = 0,
        Boss = 1,
        Elite = 2,
        NLand = 3,
        Orchin = 4,
        ShowBoss = 5,
    }
}
