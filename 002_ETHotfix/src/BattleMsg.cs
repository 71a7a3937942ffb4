namespace ETHotfix
{
    /// <summary>
    /// The battle field's message names (MsgManager): each is its own name, as the files that subscribe by the literal name ("BattleUnitCheck", "AfterSummon"...) show.
    /// </summary>
    public static class BattleMsg
    {
        public const string AfterLoadBoss = "AfterLoadBoss";
        public const string AfterUnitInit = "AfterUnitInit";
        public const string BattleUnitCheck = "BattleUnitCheck";
        public const string Crit = "Crit";
        public const string DamageCount = "DamageCount";
        public const string RefreshArmor = "RefreshArmor";
        public const string SkillHited = "SkillHited";
        public const string SummonShareEach = "SummonShareEach";
        public const string UnitAlive = "UnitAlive";
        public const string UnitDie = "UnitDie";
    }
}
