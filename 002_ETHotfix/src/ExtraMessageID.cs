namespace ETHotfix
{
    /// <summary>
    /// Extra message types (Player.AddExtraMessage) without arguments.
    /// </summary>
    public static class ExtraMessageID
    {
        // Guessed from the callers.
        public const int ShapeRefresh = 125;
    }
}
