namespace ETHotfix
{
    /// <summary>
    /// Keys of buff values read by the skill effects (UnitData.GetBuffValue) that are no buff type
    /// of their own.
    /// </summary>
    public static class BuffEffectType
    {
        // 超级提前冷却 (seconds more a cooldown cut takes off): number guessed, clear of the buff types and InfluenceType.
        public const int SuperAdvanceCD = 10002;
    }
}
