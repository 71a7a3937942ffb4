namespace ETHotfix
{
    /// <summary>
    /// The checks a BattleCheck trigger can wait for, sent with the BattleUnitCheck message and compared with the skill's "BattleCheckType" text: each is its own name (a guess at the config's spelling).
    /// </summary>
    public static class BattleCheckType
    {
        public const string CK_AnyHited = "CK_AnyHited";
        public const string CK_AnySkillHited = "CK_AnySkillHited";
        public const string CK_Damage = "CK_Damage";
        public const string CK_Hit = "CK_Hit";
        public const string CK_Hited = "CK_Hited";
        public const string CK_Kill = "CK_Kill";
        public const string CK_PreHeroSkillHited = "CK_PreHeroSkillHited";
        public const string CK_ShapeHited = "CK_ShapeHited";
    }
}
