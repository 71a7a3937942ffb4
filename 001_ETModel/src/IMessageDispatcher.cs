namespace ETModel
{
    /// <summary>
    /// Where a network component hands each message its sessions receive.
    /// </summary>
    public interface IMessageDispatcher
    {
        void Dispatch(Session session, ushort opcode, object message);
    }

    public struct MessageInfo
    {
        public ushort Opcode { get; }

        public object Message { get; }

        public MessageInfo(ushort opcode, object message)
        {
            this.Opcode = opcode;
            this.Message = message;
        }
    }
}
