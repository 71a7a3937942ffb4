using System;

namespace ETModel
{
    /// <summary>
    /// A handler of one message type, registered by that type's opcode.
    /// </summary>
    public interface IMHandler
    {
        void Handle(Session session, object message);

        Type GetMessageType();
    }
}
