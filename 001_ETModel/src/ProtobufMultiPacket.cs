using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A WebSocket message of the clients' network is the protobuf packets a channel flushed at once, one after
    /// another, each as on TCP (its size, the opcode and the body); a message that does not end on a packet is refused.
    /// </summary>
    public class ProtobufMultiPacket : IMultiPacketHandler
    {
        public List<byte[]> Split(byte[] message, int packetSizeLength)
        {
            List<byte[]> packets = new List<byte[]>();
            int offset = 0;
            while (offset < message.Length)
            {
                if (offset + packetSizeLength > message.Length)
                {
                    throw new Exception($"a packet's size cut off at {offset} of {message.Length}");
                }

                int size = packetSizeLength == 2 ? BitConverter.ToUInt16(message, offset) : BitConverter.ToInt32(message, offset);
                offset += packetSizeLength;
                if (size < 2 || offset + size > message.Length)
                {
                    throw new Exception($"a packet of {size} bytes at {offset} of {message.Length}");
                }

                packets.Add(message.AsSpan(offset, size).ToArray());
                offset += size;
            }

            return packets;
        }
    }
}
