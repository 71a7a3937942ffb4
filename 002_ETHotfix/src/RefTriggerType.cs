namespace ETHotfix
{
    /// <summary>
    /// When a passive skill fires; None (0) is no passive trigger. Numbered in order: a guess, nothing in the code shows the numbers.
    /// </summary>
    public enum RefTriggerType
    {
        None = 0,
        After = 1,
        AfterMainSkill = 2,
        AfterMutiny = 3,
        AfterSummon = 4,
        AnyHited = 5,
        AnySkillHited = 6,
        AtkAndSkill = 7,
        BeforeAtkReady = 8,
        BeforeAttack = 9,
        BeforeDead = 10,
        Buff = 11,
        Crit = 12,
        Damage = 13,
        Final = 14,
        Hit = 15,
        HitTarget = 16,
        Hited = 17,
        Init = 18,
        Kill = 19,
        KillAny = 20,
        LastAfter = 21,
        OnAttack = 22,
        ShieldChange = 23,
        ShootTarget = 24,
        SkillDamage = 25,
        SkillTarget = 26,
        Start = 27,
        StartMainSkill = 28,
        SummonSkill = 29,
        Target = 30,
        TargetNoLock = 31,
        TargetPos = 32,
        Update = 33,
        UpdateTarget = 34,
    }
}
