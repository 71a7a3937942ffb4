using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Messages between servers go to this server's handlers.
    /// </summary>
    public class InnerMessageDispatcher : IMessageDispatcher
    {
        public void Dispatch(Session session, ushort opcode, object message)
        {
            Game.Scene.GetComponent<MessageDispatcherComponent>().Handle(session, new MessageInfo(opcode, message));
        }
    }
}
