namespace ETHotfix
{
    /// <summary>
    /// Record types (see RecordKey) of the soul stone draws' accumulated counts.
    /// </summary>
    public enum EAccumulatedType
    {
        // Guessed, after the record types of RecordKey, Env and RA.
        SoulStoneFirst_Shadow = 1790,
        SoulStone_Shadow = 1791,
        SpecialSoulStoneFirst = 1792,
    }
}
