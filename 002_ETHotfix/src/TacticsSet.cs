namespace ETHotfix
{
    /// <summary>
    /// The switches of a player's battle tactics, one flag each in enum order (BattleHelper, BattleInfo). Numbered in order: a guess.
    /// </summary>
    public enum TacticsSet
    {
        AutoBattle = 0,
        SkillRelease = 1,
        UnitSkill = 2,
        CostSpeed = 3,
    }
}
