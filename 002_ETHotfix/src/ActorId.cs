namespace ETHotfix
{
    /// <summary>
    /// Push ids of what a role's client is sent from its actor (chats, bullet chats).
    /// </summary>
    public static class ActorId
    {
        // Taken to be the chat message push (AChat's Pack, to the sender or the channel).
        public const ushort CMD_CHAT_PUSH = MSGID.MSG_PUSH_CHAT_MESSAGE;

        // Taken to be the bullet chat message push ("c": the BulletChat).
        public const ushort CMD_BULLETCHAT_PUSH = MSGID.MSG_PUSH_BULLET_CHAT_MESSAGE;
    }
}
