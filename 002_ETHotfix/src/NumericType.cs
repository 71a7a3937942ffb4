namespace ETHotfix
{
    /// <summary>
    /// The class ids of the numeric items (currencies and experience).
    /// </summary>
    public static class NumericType
    {
        // Gold and Diamond as ItemConstId; the rest guessed.
        public const int Gold = ItemConstId.Gold;
        public const int Diamond = ItemConstId.Diamond;
        public const int AdventureExp = 3;
        public const int AppleVoucher = 4;
    }
}
