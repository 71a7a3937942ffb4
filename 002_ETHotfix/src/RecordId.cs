namespace ETHotfix
{
    /// <summary>
    /// Record types (see RecordKey) of explore and the acupoint wall.
    /// </summary>
    public static class RecordId
    {
        // Guessed, after those of RecordType.
        public const int EXPLORE_BONUS = 1840;
        public const int AcupointWallMax = 1841;
    }
}
