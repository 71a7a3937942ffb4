using ProtoBuf;

namespace ETModel
{
    /// <summary>
    /// Messages between a client and the servers it reaches, in protobuf: the ping (the reply
    /// carries the server's time) and the auth a new session sends.
    /// </summary>
    [Message(101)]
    [ProtoContract]
    public class C2G_Ping : IRequest
    {
        [ProtoMember(90)]
        public int RpcId { get; set; }
    }

    [Message(102)]
    [ProtoContract]
    public class G2C_Ping : IResponse
    {
        [ProtoMember(90)]
        public int RpcId { get; set; }

        [ProtoMember(91)]
        public int Error { get; set; }

        [ProtoMember(92)]
        public string Message { get; set; }

        [ProtoMember(1)]
        public long Time { get; set; }
    }

    [Message(103)]
    [ProtoContract]
    public class OuterAuth : IMessage
    {
        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(2)]
        public long Time { get; set; }

        [ProtoMember(3)]
        public string Checksum { get; set; }
    }
}
