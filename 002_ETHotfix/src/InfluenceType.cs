namespace ETHotfix
{
    /// <summary>
    /// Keys of the values a buff puts on the unit it is on (BattleUnitData.UpdateBuff) that are no
    /// buff type of their own.
    /// </summary>
    public static class InfluenceType
    {
        // 受到伤害加深: number guessed, clear of the buff types and BuffValueType used as keys.
        public const int BeDamageDeep = 10001;
    }
}
