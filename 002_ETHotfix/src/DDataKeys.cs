namespace ETHotfix
{
    /// <summary>
    /// Keys of a skill release's data: each is its own name, as the files that write the same keys by their literal names show.
    /// </summary>
    public static class DDataKeys
    {
        public const string AtkIndex = "AtkIndex";
        public const string CauseSkillDamage = "CauseSkillDamage";
        public const string FeatureData = "FeatureData";
        public const string IsEnd = "IsEnd";
        public const string KillTarget = "KillTarget";
        public const string MaxAtkIndex = "MaxAtkIndex";
        public const string MaxWave = "MaxWave";
        public const string Position = "Position";
        public const string ReleaseDamage = "ReleaseDamage";
        public const string ShootStartOffset = "ShootStartOffset";
        public const string SkillDamage = "SkillDamage";
        public const string SkillData = "SkillData";
        public const string Wave = "Wave";
    }
}
