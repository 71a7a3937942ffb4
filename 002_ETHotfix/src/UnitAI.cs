namespace ETHotfix
{
    /// <summary>
    /// How a skill orders its targets. Numbered in order: a guess, nothing in the code shows the numbers.
    /// </summary>
    public enum UnitAI
    {
        None = 0,
        Boss = 1,
        Castle = 2,
        DieTime = 3,
        Far = 4,
        FarCompleteCoolDown = 5,
        FarLowHp = 6,
        FloorAI = 7,
        Flying = 8,
        HighAtk = 9,
        HighDamage = 10,
        HighHp = 11,
        HighMagicAtk = 12,
        HighMaxHp = 13,
        HighPhysicsAtk = 14,
        LastSelf = 15,
        LeaderLowHp = 16,
        LowHp = 17,
        LowHpPercent = 18,
        LowMaxHp = 19,
        LowRes = 20,
        Mage = 21,
        Near = 22,
        NearCompleteCoolDown = 23,
        NearSkillPos = 24,
        Random = 25,
        SmallSkillCd = 26,
    }
}
