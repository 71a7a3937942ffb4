namespace ETHotfix
{
    /// <summary>
    /// A unit's element (None, then Fire, Frozen, Electric, Poison in the order BuffData maps the lasting element buffs, Frozen being the 2 HoldImpact names), then attribute names the code takes with nameof. The numbers are a guess beyond that order.
    /// </summary>
    public enum UnitAttr
    {
        None = 0,
        Fire = 1,
        Frozen = 2,
        Electric = 3,
        Poison = 4,
        Hp = 5,
        Atn = 6,
        Int = 7,
        Def = 8,
        Res = 9,
        Speed = 10,
        Damage = 11,
        NormalDamage = 12,
        AtkCount = 13,
        AtkPercent = 14,
        SkillCD = 15,
        MainSkillEffAttr = 16,
    }
}
