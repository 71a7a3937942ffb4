using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Marks a handler; it is registered only on a server whose app type shares a role with Type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class MessageHandlerAttribute : Attribute
    {
        public AppType Type { get; }

        public MessageHandlerAttribute(AppType type = AppType.AllServer)
        {
            this.Type = type;
        }
    }
}
