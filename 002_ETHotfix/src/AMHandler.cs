/*
 * Casts each incoming one-way message to the handler's type and starts Run on it; a message of
 * another type is logged and dropped.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A handler of a one-way message.
    /// </summary>
    public abstract class AMHandler<Message> : IMHandler where Message : class
    {
        protected abstract ETTask Run(Session session, Message message);

        public void Handle(Session session, object msg)
        {
            if (!(msg is Message message))
            {
                Log.Error($"{this.GetType().Name} takes {typeof (Message).Name}, not {msg?.GetType().Name}");
                return;
            }

            // Handle returns before Run finishes; Run's task is started here, not awaited.
            this.Run(session, message).Coroutine();
        }

        public Type GetMessageType()
        {
            return typeof (Message);
        }
    }
}
