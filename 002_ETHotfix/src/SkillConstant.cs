namespace ETHotfix
{
    /// <summary>
    /// Keys of a skill release's data. Each is its own name, as other files read and write the same keys by their literal names.
    /// </summary>
    public static class SkillConstant
    {
        public const string CurePercent = "CurePercent";
        public const string IsAdd = "IsAdd";
        public const string ReleaseDamage = "ReleaseDamage";
        public const string SkillDamage = "SkillDamage";
        public const string SkillData = "SkillData";
    }
}
