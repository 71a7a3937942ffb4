namespace ETHotfix
{
    /// <summary>
    /// Record types (see RecordKey) of the collections (CollageHelper).
    /// </summary>
    public enum Record
    {
        // The numbers are guessed, after those of Env.
        CollectWishGet = 1780,
        CollectUpgrade = 1781,
        FreeChangeArtifagePool = 1782,
    }
}
