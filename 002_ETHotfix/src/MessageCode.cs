namespace ETHotfix
{
    /// <summary>
    /// Opcodes of the prompt messages the server sends a player (Player.SendMessage).
    /// </summary>
    public static class MessageCode
    {
        // Guessed from the callers.
        public const int PromptMessage = 9001;
        public const int PromptConfirm = 9002;
        public const int PromptOption = 9003;
    }
}
