namespace ETHotfix
{
    /// <summary>
    /// A level's difficulty buff (LevelBuffConfig.Buff): its name is the attribute key the enemy
    /// team gets the value in. Members and numbers guessed (the callers only cast the number and
    /// read the name): the percent attributes the battle code reads.
    /// </summary>
    public enum LevelBuffType
    {
        HpPercent = 1,
        AtkPercent = 2,
        DefPercent = 3,
    }
}
