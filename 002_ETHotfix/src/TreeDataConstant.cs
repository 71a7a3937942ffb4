namespace ETHotfix
{
    /// <summary>
    /// Keys of a running behaviour tree's data. Each is its own name, as other files read and write the same keys by their literal names.
    /// </summary>
    public static class TreeDataConstant
    {
        public const string CacheTargets = "CacheTargets";
        public const string CauseCure = "CauseCure";
        public const string CauseSkillDamage = "CauseSkillDamage";
        public const string OverCure = "OverCure";
        public const string Position = "Position";
    }
}
