namespace ETHotfix
{
    /// <summary>
    /// Push ids of chat messages sent by plays.
    /// </summary>
    public static class MessageChatId
    {
        // Taken to be the chat message push (the message is a chat-only private chat).
        public const ushort CHALLENGEDUNGEON = MSGID.MSG_PUSH_CHAT_MESSAGE;
    }
}
