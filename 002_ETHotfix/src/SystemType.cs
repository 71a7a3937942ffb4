namespace ETHotfix
{
    /// <summary>
    /// The systems a red point names (RedPointType.System).
    /// </summary>
    public enum SystemType
    {
        // Guessed: no file numbers them.
        Picture = 1,
        OriginAltar = 2,
    }
}
