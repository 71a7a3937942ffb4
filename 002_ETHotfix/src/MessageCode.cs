namespace ETHotfix
{
    /// <summary>
    /// Opcodes of the prompt messages the server sends a player (Player.SendMessage).
    /// </summary>
    public static class MessageCode
    {
        // The numbers PlayerComponentSystem.2 broadcasts the same notice, confirm and option with.
        public const int PromptMessage = 503;
        public const int PromptConfirm = 501;
        public const int PromptOption = 502;
    }
}
