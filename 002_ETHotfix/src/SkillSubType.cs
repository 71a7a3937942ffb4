namespace ETHotfix
{
    /// <summary>
    /// The variant of a skill's effect (damage, cure, summon, shoot...). Numbered in order: a guess, nothing in the code shows the numbers.
    /// </summary>
    public enum SkillSubType
    {
        None = 0,
        Default = 1,
        Cure_SelfHpPercent = 2,
        Cure_SkillDamage = 3,
        Cure_TargetAtk = 4,
        Cure_TargetCostHpPercent = 5,
        Cure_TargetDamage = 6,
        Cure_TargetHpPercent = 7,
        Cure_TargetInSelf = 8,
        Damage_AtkPercent = 9,
        Damage_Average = 10,
        Damage_Behead = 11,
        Damage_CostHp = 12,
        Damage_CostHpPercent = 13,
        Damage_Cure = 14,
        Damage_HpPercent = 15,
        Damage_IgnoreDef = 16,
        Damage_LastHurt = 17,
        Damage_Record = 18,
        Damage_SelfHpPercent = 19,
        Damage_TriggerUnit = 20,
        Damage_Value = 21,
        Move_Back = 22,
        Move_Stay = 23,
        Once = 24,
        ResetCd_HeroBack = 25,
        SP_WaveBlow = 26,
        SP_WaveFire = 27,
        ShootTarget_Pos = 28,
        Shoot_RandomInteval = 29,
        Summon_Component = 30,
        Summon_Config = 31,
        Summon_Invincible = 32,
        Summon_Item = 33,
    }
}
