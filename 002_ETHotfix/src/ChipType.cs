namespace ETHotfix
{
    /// <summary>
    /// Kinds of chip (piece) items (ItemConfig ChildType of a chip).
    /// </summary>
    public enum ChipType
    {
        // Guessed from the callers.
        Hero = 1,
        Rune = 2,
        Collection = 3,
        CommonChip = 4,
    }
}
