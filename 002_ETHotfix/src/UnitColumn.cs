namespace ETHotfix
{
    /// <summary>
    /// A unit's column (UnitData.Column, 1 to 9) as an enum an extended attribute can name; the
    /// code names no column itself.
    /// </summary>
    public enum UnitColumn
    {
    }
}
