using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The handlers of this server's app type, by the opcode of the message each one takes.
    /// </summary>
    public class MessageDispatcherComponent : Component
    {
        public readonly Dictionary<ushort, List<IMHandler>> Handlers = new Dictionary<ushort, List<IMHandler>>();
    }
}
