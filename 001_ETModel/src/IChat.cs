namespace ETModel
{
    /// <summary>
    /// 聊天频道: the handler of one chat channel (ChatType): checks a player's message (an error
    /// key, or null to send), sends it (from a player, or built by the server for a target),
    /// sends a player the channel's history, and receives a message from another server.
    /// </summary>
    public abstract class IChat
    {
        public abstract int Channel { get; }

        public abstract ETTask<string> Check(Role role, Chat chat);

        public abstract void Send(Role role, Chat chat);

        public abstract void Send(Chat chat, string target = null);

        public abstract void Sync(Role role);

        public abstract void Receive(Chat chat);
    }
}
