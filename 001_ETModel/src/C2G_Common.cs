using ProtoBuf;

namespace ETModel
{
    /// <summary>
    /// The player's client messages: a command (its id and DData bytes) and the push of the
    /// server, the login to the login server and to the game server, the logout, and the account
    /// server's login, register and real-name check.
    /// </summary>
    [Message(111)]
    [ProtoContract]
    public class C2G_Common : IRequest
    {
        [ProtoMember(90)]
        public int RpcId { get; set; }

        [ProtoMember(1)]
        public long ActorId { get; set; }

        [ProtoMember(2)]
        public int MsgId { get; set; }

        [ProtoMember(3)]
        public byte[] Data { get; set; }

        /// <summary>
        /// The client's number of the command; a retry sends it again with Retry set.
        /// </summary>
        [ProtoMember(4)]
        public long Cookie { get; set; }

        [ProtoMember(5)]
        public bool Retry { get; set; }
    }

    [Message(112)]
    [ProtoContract]
    public class G2C_Common : IResponse
    {
        [ProtoMember(90)]
        public int RpcId { get; set; }

        [ProtoMember(91)]
        public int Error { get; set; }

        [ProtoMember(92)]
        public string Message { get; set; }

        [ProtoMember(1)]
        public byte[] Data { get; set; }
    }

    [Message(113)]
    [ProtoContract]
    public class G2C_CommonM : IMessage
    {
        [ProtoMember(1)]
        public int MsgId { get; set; }

        [ProtoMember(2)]
        public byte[] Data { get; set; }
    }

    [Message(114)]
    [ProtoContract]
    public class C2L_Login : IRequest
    {
        [ProtoMember(90)]
        public int RpcId { get; set; }

        [ProtoMember(1)]
        public string Account { get; set; }

        [ProtoMember(2)]
        public int DistId { get; set; }

        [ProtoMember(3)]
        public bool Reconnect { get; set; }

        [ProtoMember(4)]
        public string Version { get; set; }

        [ProtoMember(5)]
        public int Client { get; set; }

        [ProtoMember(6)]
        public byte[] Data { get; set; }
    }

    [Message(115)]
    [ProtoContract]
    public class L2C_Login : IResponse
    {
        [ProtoMember(90)]
        public int RpcId { get; set; }

        [ProtoMember(91)]
        public int Error { get; set; }

        [ProtoMember(92)]
        public string Message { get; set; }

        /// <summary>
        /// The game server to log in to.
        /// </summary>
        [ProtoMember(1)]
        public string Address { get; set; }

        [ProtoMember(2)]
        public byte[] Data { get; set; }
    }

    [Message(116)]
    [ProtoContract]
    public class C2G_Login : IRequest
    {
        [ProtoMember(90)]
        public int RpcId { get; set; }

        [ProtoMember(1)]
        public string Account { get; set; }

        /// <summary>
        /// The cookie the login server gave.
        /// </summary>
        [ProtoMember(2)]
        public long Key { get; set; }

        [ProtoMember(3)]
        public bool Reconnect { get; set; }

        [ProtoMember(4)]
        public string Version { get; set; }

        [ProtoMember(5)]
        public int Client { get; set; }
    }

    [Message(117)]
    [ProtoContract]
    public class G2C_Login : IResponse
    {
        [ProtoMember(90)]
        public int RpcId { get; set; }

        [ProtoMember(91)]
        public int Error { get; set; }

        [ProtoMember(92)]
        public string Message { get; set; }

        [ProtoMember(1)]
        public byte[] Data { get; set; }
    }

    [Message(118)]
    [ProtoContract]
    public class C2G_Logout : IMessage
    {
    }

    [Message(119)]
    [ProtoContract]
    public class C2A_Login : IRequest
    {
        [ProtoMember(90)]
        public int RpcId { get; set; }

        [ProtoMember(1)]
        public string Account { get; set; }

        [ProtoMember(2)]
        public string Password { get; set; }
    }

    [Message(120)]
    [ProtoContract]
    public class A2C_Login : IResponse
    {
        [ProtoMember(90)]
        public int RpcId { get; set; }

        [ProtoMember(91)]
        public int Error { get; set; }

        [ProtoMember(92)]
        public string Message { get; set; }
    }

    [Message(121)]
    [ProtoContract]
    public class C2A_Register : IRequest
    {
        [ProtoMember(90)]
        public int RpcId { get; set; }

        [ProtoMember(1)]
        public string Account { get; set; }

        [ProtoMember(2)]
        public string Password { get; set; }
    }

    [Message(122)]
    [ProtoContract]
    public class A2C_Register : IResponse
    {
        [ProtoMember(90)]
        public int RpcId { get; set; }

        [ProtoMember(91)]
        public int Error { get; set; }

        [ProtoMember(92)]
        public string Message { get; set; }
    }

    [Message(123)]
    [ProtoContract]
    public class C2A_AuthRealName : IRequest
    {
        [ProtoMember(90)]
        public int RpcId { get; set; }

        [ProtoMember(1)]
        public string Account { get; set; }

        [ProtoMember(2)]
        public string UserId { get; set; }

        [ProtoMember(3)]
        public string Token { get; set; }

        [ProtoMember(4)]
        public string IDCard { get; set; }

        [ProtoMember(5)]
        public string Name { get; set; }
    }

    [Message(124)]
    [ProtoContract]
    public class A2C_AuthRealName : IResponse
    {
        [ProtoMember(90)]
        public int RpcId { get; set; }

        [ProtoMember(91)]
        public int Error { get; set; }

        [ProtoMember(92)]
        public string Message { get; set; }
    }
}
