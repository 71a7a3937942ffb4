using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// How a WebSocket message holding one or more packets is split into them.
    /// </summary>
    public interface IMultiPacketHandler
    {
        /// <summary>
        /// The packets of the message (each without its size: the opcode and the body), in order.
        /// </summary>
        List<byte[]> Split(byte[] message, int packetSizeLength);
    }
}
