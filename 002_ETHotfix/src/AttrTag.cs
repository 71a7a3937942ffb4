namespace ETHotfix
{
    /// <summary>
    /// Where an attribute refresh of the profit data comes from (the magic type it is logged with).
    /// </summary>
    public static class AttrTag
    {
        // Guessed, clear of RewardInfo.MagicType's numbers.
        public const int Collection = 7;
    }
}
