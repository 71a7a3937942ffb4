namespace ETModel
{
    /// <summary>
    /// What a unit's ability does. Tags from MinMuit (10000) up hold a value per sub key
    /// (MultAbility); the numbers the editor lists are those of its popups.
    /// </summary>
    public enum AbilityTag
    {
        None = 0,
        RaceTeleport = 4,
        AtkRefreshCD = 5,
        AttackedSelfAttackedBuff,
        AttrDownCount,
        AttrUpCount,
        BadCount,
        CdSpeedUp,
        Cure,
        DamageDec,
        ElectricReturn,
        EnergyK,
        GoodCount,
        HitSlow,
        InAbnormalCount,
        InMutiny,
        KillLowMonster,
        LastDamageCount,
        LockCurTarget,
        LockTargetOnce,
        MinSkillCD,
        NormalDamageDec,
        ProtectUnit,
        ResistHitBack,
        SameMasterTarget,
        ShieldSteal,
        SkillCDZero,
        SkillRefreshCD,
        SummonMutinyNum,
        SummonShareEach,
        Ability10001,
        Ability10040,

        MinMuit = 10000,
        SkillSite = 10001,
        UnitDamageClamp = 10002,
        ShiftDamage = 10011,
    }
}
