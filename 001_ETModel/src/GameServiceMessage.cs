namespace ETModel
{
    /// <summary>
    /// Commands for a play service: Service names it, MsgId and Data are the command. The area
    /// relays go on to the service's game servers (DistId one of them, 0 for all but Skip).
    /// </summary>
    [Message(1201)]
    public class GameServiceMessage : IMessage
    {
        public int Service { get; set; }

        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1202)]
    public class GameServiceRequest : IRequest
    {
        public int RpcId { get; set; }

        public int Service { get; set; }

        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1203)]
    public class AreaServiceMessage : IMessage
    {
        public int Service { get; set; }

        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1204)]
    public class AreaServiceRequest : IRequest
    {
        public int RpcId { get; set; }

        public int Service { get; set; }

        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1205)]
    public class AreaServiceRelayMessage : IMessage
    {
        public int Service { get; set; }

        public int DistId { get; set; }

        public int Skip { get; set; }

        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1206)]
    public class AreaServiceRelayRequest : IRequest
    {
        public int RpcId { get; set; }

        public int Service { get; set; }

        public int DistId { get; set; }

        public int Skip { get; set; }

        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }
}
