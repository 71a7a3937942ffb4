namespace ETHotfix
{
    /// <summary>
    /// Which targets a skill prefers first. Numbered in order: a guess, nothing in the code shows the numbers.
    /// </summary>
    public enum SkillSort
    {
        None = 0,
        BindFirst = 1,
        ChargerFirst = 2,
        GuardFirst = 3,
        HeroFirst = 4,
        SelfFirst = 5,
        SupportFirst = 6,
    }
}
