namespace ETHotfix
{
    /// <summary>
    /// A unit's attack reach: close (short) or remote (long). Numbered as ExtAttrType's AtkKind_Close and AtkKind_Remote: a guess.
    /// </summary>
    public enum UnitAtkKind
    {
        Close = 1,
        Remote = 2,
        Short = Close,
        Long = Remote,
    }
}
