namespace ETHotfix
{
    /// <summary>
    /// Keys of a unit's battle data. Each is its own name, as other files read and write the same keys by their literal names.
    /// </summary>
    public static class BattleDataType
    {
        public const string CantRelive = "CantRelive";
        public const string CantReliveCount = "CantReliveCount";
        public const string IsReinforcements = "IsReinforcements";
        public const string RealDamageType = "RealDamageType";
        public const string SummonType = "SummonType";
    }
}
