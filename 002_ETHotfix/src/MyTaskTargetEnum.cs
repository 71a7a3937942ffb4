namespace ETHotfix
{
    /// <summary>
    /// Record types (see RecordKey) of the engram forge.
    /// </summary>
    public enum MyTaskTargetEnum
    {
        // Guessed, after RecordId's.
        EngramForgeDrawCount = 1842,
    }
}
