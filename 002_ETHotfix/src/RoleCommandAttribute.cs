using System;

namespace ETHotfix
{
    /// <summary>
    /// Marks a player command with its message id; needLock: the command takes the player's lock.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RoleCommandAttribute : Attribute
    {
        public ushort MsgId { get; }

        public bool NeedLock { get; }

        public RoleCommandAttribute(ushort msgId, bool needLock = false)
        {
            this.MsgId = msgId;
            this.NeedLock = needLock;
        }
    }
}
