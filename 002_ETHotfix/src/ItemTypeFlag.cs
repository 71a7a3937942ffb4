namespace ETHotfix
{
    /// <summary>
    /// Item types (ItemType numbers) that ItemType does not name.
    /// </summary>
    public static class ItemTypeFlag
    {
        // Guessed, after ItemType's.
        public const int DicePool = 78;
    }
}
