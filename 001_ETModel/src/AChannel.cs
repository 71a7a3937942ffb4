using System;
using System.Collections.Generic;
using System.Net;

namespace ETModel
{
    /// <summary>
    /// One connection of a session, on TCP (TChannel) or a WebSocket (WChannel): a packet is its size
    /// (PacketSizeLength bytes, little endian), the opcode (2 bytes) and the body.
    /// </summary>
    public abstract class AChannel : IDisposable
    {
        protected readonly NetworkComponent network;
        protected readonly List<byte[]> pending = new List<byte[]>();
        protected bool disposed;

        protected AChannel(NetworkComponent network)
        {
            this.network = network;
        }

        public long SessionId { get; set; }

        public abstract IPEndPoint RemoteAddress { get; }

        public abstract void Start();

        /// <summary>
        /// Queues a packet; with flush it goes out now, else at the network's next update.
        /// </summary>
        public void Send(ushort opcode, byte[] body, bool flush)
        {
            if (this.disposed)
            {
                return;
            }

            this.pending.Add(Pack(this.network.PacketSizeLength, opcode, body));
            if (flush)
            {
                this.Flush();
            }
            else
            {
                this.network.NeedFlush(this);
            }
        }

        protected void OnError(int error)
        {
            if (this.disposed)
            {
                return;
            }

            this.network.OnError(this.SessionId, error);
        }

        public abstract void Flush();

        public abstract void Dispose();

        /// <summary>
        /// The packet of an opcode and body: its size, the opcode and the body.
        /// </summary>
        public static byte[] Pack(int sizeLength, ushort opcode, byte[] body)
        {
            int size = body.Length + 2;
            if (sizeLength == 2 && size > ushort.MaxValue)
            {
                throw new Exception($"packet too large for a 2-byte size: {size}, opcode {opcode}");
            }

            byte[] packet = new byte[sizeLength + size];
            if (sizeLength == 2)
            {
                BitConverter.TryWriteBytes(new Span<byte>(packet, 0, 2), (ushort) size);
            }
            else
            {
                BitConverter.TryWriteBytes(new Span<byte>(packet, 0, 4), size);
            }

            BitConverter.TryWriteBytes(new Span<byte>(packet, sizeLength, 2), opcode);
            Array.Copy(body, 0, packet, sizeLength + 2, body.Length);
            return packet;
        }
    }
}
