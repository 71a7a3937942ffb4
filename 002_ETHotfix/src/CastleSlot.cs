namespace ETHotfix
{
    /// <summary>
    /// Castle slots Tyre 1 and Deck 2, with None at 0 as the default.
    /// </summary>
    public enum CastleSlot
    {
        None = 0,
        Tyre = 1,
        Deck = 2,
    }
}
