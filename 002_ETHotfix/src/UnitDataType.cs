namespace ETHotfix
{
    /// <summary>
    /// The data types of units that have no team type of their own (CommonUnitData).
    /// </summary>
    public enum UnitDataType
    {
        // Guessed: the plain UnitData's own type (0).
        Unknown = 0,
    }
}
