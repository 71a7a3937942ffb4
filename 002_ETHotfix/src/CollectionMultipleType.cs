namespace ETHotfix
{
    /// <summary>
    /// Which collection multiple (attribute factor) is refreshed: by activation or by star.
    /// </summary>
    public enum CollectionMultipleType
    {
        // Guessed from the callers.
        Active = 1,
        Star = 2,
    }
}
