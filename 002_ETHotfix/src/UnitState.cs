namespace ETHotfix
{
    /// <summary>
    /// 单位状态. The states above Run (attack, skill, die) take the unit out of the ground and out
    /// of stealth (SubUnit.SetUnitState).
    /// </summary>
    public enum UnitState
    {
        Idle,
        Move,
        Run,
        Attack,
        Skill,
        Die,
    }
}
