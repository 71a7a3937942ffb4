namespace ETHotfix
{
    /// <summary>
    /// 单位职业. Summoner to Guardian are 1 to 4, in the order of SkillSite's job sites
    /// (SkillHelper2: (UnitJob)(skillSite - SkillSite.Summoner + 1)).
    /// </summary>
    public enum UnitJob
    {
        None = 0,
        Summoner = 1,
        Mage = 2,
        Archer = 3,
        Guardian = 4,
        Vanguard,
        Supply,
        Soldier,
    }
}
