namespace ETHotfix
{
    /// <summary>
    /// The kinds of the secret map's point game (its config's SubType).
    /// </summary>
    public enum SGamePointType
    {
        // No file numbers or tells the kinds apart (a guess: one kind, whatever the number).
        Point = 1,
    }
}
