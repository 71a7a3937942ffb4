namespace ETHotfix
{
    /// <summary>
    /// Class ids of counter items.
    /// </summary>
    public enum ETCounterId
    {
        // Guessed, after ItemConfigId's.
        CJ = 20,
    }
}
