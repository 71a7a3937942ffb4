namespace ETHotfix
{
    /// <summary>
    /// The kind of a skill (shot, link, halo, summon...). None is 0; the rest numbered in order: a guess.
    /// </summary>
    public enum SkillType
    {
        None = 0,
        Custom = 1,
        Desc = 2,
        Halo = 3,
        Link = 4,
        PresetTaget = 5,
        Shoot = 6,
        Summon = 7,
    }
}
