namespace ETHotfix
{
    /// <summary>
    /// Buff values read by their number (UnitData.GetBuffValue). The numbers are a guess, clear of AttributeType's.
    /// </summary>
    public enum BuffValueType
    {
        ArchorHurtDeep = 101,
        DamageDeepEx = 102,
        WarCritStrengthen = 103,
    }
}
