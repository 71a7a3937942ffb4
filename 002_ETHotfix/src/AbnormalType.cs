namespace ETHotfix
{
    /// <summary>
    /// Main types of the custom buff values (ComposeBattleAttr.Type, see BuffMainType) the damage
    /// nodes read.
    /// </summary>
    public static class AbnormalType
    {
        // 主动技能伤害加成: number guessed, one the other callers (1, 2, 5 to 10) don't use.
        public const int AddDamageMainSkill = 3;
    }
}
