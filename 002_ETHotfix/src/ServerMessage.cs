namespace ETHotfix
{
    /// <summary>
    /// Extra message types (Player.AddExtraMessage) that send the client a role object or
    /// container again, under its data key.
    /// </summary>
    public static class ServerMessage
    {
        // Guessed from the callers, clear of the other extra message numbers.
        public const int REFRESH_OBJECT = 1;
        public const int REFRESH_CONTAINER = 2;
    }
}
