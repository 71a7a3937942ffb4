namespace ETHotfix
{
    /// <summary>
    /// Keys of a skill release's or running tree's data. Each is its own name, as other files read and write the same keys by their literal names.
    /// </summary>
    public static class DataTags
    {
        public const string CauseSkillDamage = "CauseSkillDamage";
        public const string OriginCure = "OriginCure";
        public const string Position = "Position";
        public const string SkillData = "SkillData";
        public const string Target = "Target";
    }
}
