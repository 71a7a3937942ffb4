namespace ETHotfix
{
    /// <summary>
    /// Keys of a skill's Other column. Each is its own name, as other files read and write the same keys by their literal names.
    /// </summary>
    public static class ConfigConstant
    {
        public const string EffectType = "EffectType";
        public const string FeatureTarget = "FeatureTarget";
        public const string FirstEnd = "FirstEnd";
        public const string InAbnormalDouble = "InAbnormalDouble";
        public const string Row = "Row";
        public const string UnitDieSkill = "UnitDieSkill";
    }
}
