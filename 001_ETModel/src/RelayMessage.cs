/*
 * Wire types for relaying inner commands, each with its own Message id from 1101 to 1110: one-way
 * messages, requests that carry an RpcId, and responses that return an RpcId with Error, Message
 * and Data. Every non-response type carries the command only as a MsgId and an opaque Data byte
 * payload, so the relay forwards it without knowing its type. The variants differ in how the
 * targets are given: a single DistId, a DistId with a Skip, a Dists byte list, or both a DistId
 * and Dists.
 */
namespace ETModel
{
    /// <summary>
    /// Inner commands a relaying server forwards to game servers: DistId names one (0 for many),
    /// Skip one to leave out, Dists a list of them; MsgId and Data are the command.
    /// </summary>
    [Message(1101)]
    public class RelayMessage : IMessage
    {
        public int DistId { get; set; }

        /// <summary>
        /// A ushort, so command ids range from 0 to 65535.
        /// </summary>
        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1102)]
    public class RelayRequest : IRequest
    {
        /// <summary>
        /// The id that the matching RelayResponse carries back in its own RpcId.
        /// </summary>
        public int RpcId { get; set; }

        public int DistId { get; set; }

        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1103)]
    public class RelayResponse : IResponse
    {
        public int RpcId { get; set; }

        /// <summary>
        /// The error code of the relayed call; Message holds its text, and Data holds the reply
        /// payload.
        /// </summary>
        public int Error { get; set; }

        public string Message { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1104)]
    public class ZoneRelayMessage : IMessage
    {
        public int DistId { get; set; }

        public int Skip { get; set; }

        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1105)]
    public class ZoneRelayRequest : IRequest
    {
        public int RpcId { get; set; }

        public int DistId { get; set; }

        public int Skip { get; set; }

        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1106)]
    public class ZoneRelayResponse : IResponse
    {
        public int RpcId { get; set; }

        public int Error { get; set; }

        public string Message { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1107)]
    public class ZoneRelay2Message : IMessage
    {
        /// <summary>
        /// The targets as a raw byte array rather than as typed ids.
        /// </summary>
        public byte[] Dists { get; set; }

        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1108)]
    public class ZoneRelay2Request : IRequest
    {
        public int RpcId { get; set; }

        public byte[] Dists { get; set; }

        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1109)]
    public class AreaRelayMessage : IMessage
    {
        /// <summary>
        /// Area relays carry both a single DistId and a Dists list.
        /// </summary>
        public int DistId { get; set; }

        public byte[] Dists { get; set; }

        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }

    [Message(1110)]
    public class AreaRelayRequest : IRequest
    {
        public int RpcId { get; set; }

        public int DistId { get; set; }

        public byte[] Dists { get; set; }

        public ushort MsgId { get; set; }

        public byte[] Data { get; set; }
    }
}
