/*
 * Each class is tagged with its own message id, from 1001 to 1009. The request and response
 * classes carry an int RpcId to pair a reply with its call.
 */
namespace ETModel
{
    /// <summary>
    /// Messages between servers: an inner command (MsgId with its args as bytes) sent one way or
    /// as a request, and the session handshake and keep-alive.
    /// </summary>
    [Message(1001)]
    public class InnerMessage : IMessage
    {
        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1002)]
    public class InnerRequest : IRequest
    {
        public int RpcId { get; set; }

        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }

    /// <summary>
    /// Besides the reply's bytes, a response carries an int Error and a string Message.
    /// </summary>
    [Message(1003)]
    public class InnerResponse : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1004)]
    public class InnerPing : IMessage
    {
        public int Value { get; set; }
    }

    [Message(1005)]
    public class InnerPong : IMessage
    {
        public int Value { get; set; }
    }

    /// <summary>
    /// Carries an int Id, a long Time and a string Checksum; InnerAuthed has no fields.
    /// </summary>
    [Message(1006)]
    public class InnerAuth : IMessage
    {
        public int Id { get; set; }

        public long Time { get; set; }

        public string Checksum { get; set; }
    }

    [Message(1007)]
    public class InnerAuthed : IMessage
    {
    }

    [Message(1008)]
    public class M2A_Ping : IRequest
    {
        public int RpcId { get; set; }
    }

    /// <summary>
    /// Answers M2A_Ping with an extra int State beside the usual error fields.
    /// </summary>
    [Message(1009)]
    public class A2M_Ping : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }

        public int State { get; set; }
    }
}
