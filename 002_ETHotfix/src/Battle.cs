namespace ETHotfix
{
    /// <summary>
    /// The battle's names as the shared unit code spells them (Battle.EBattleType.X is BattleType.X).
    /// </summary>
    public static class Battle
    {
        public static class EBattleType
        {
            public const BattleType Plunder = BattleType.Plunder;
        }
    }
}
