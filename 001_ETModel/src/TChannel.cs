/*
 * Carries one TCP connection as length-prefixed packets. The read loop, the connect and the sends
 * run on pool threads with ConfigureAwait(false), and each outcome is posted back through
 * network.Post instead of being handled on the pool thread. Start reads at once on an accepted
 * socket, or connects first on an outgoing one. Queued packets leave in batches through Flush, one
 * send at a time, and each finished send calls Flush again. Any failure is reported through
 * OnError as a SocketError code.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ETModel
{
    /// <summary>
    /// One TCP connection of a session (packets as AChannel has them). Reading, connecting and sending run on the
    /// thread pool and report back through the network component's queue; everything else is
    /// called on the frame thread.
    /// </summary>
    public sealed class TChannel : AChannel
    {
        /// <summary>
        /// Set in the constructor for an accepted socket, or by the posted callback once a connect
        /// succeeds; Flush sends nothing before then.
        /// </summary>
        private readonly Socket socket;
        private bool connected;
        /// <summary>
        /// True while one SendAsync is in flight, so Flush never starts a second, overlapping send.
        /// </summary>
        private bool sending;

        public override IPEndPoint RemoteAddress { get; }

        /// <summary>
        /// An accepted connection, already connected.
        /// </summary>
        public TChannel(NetworkComponent network, Socket socket) : base(network)
        {
            this.socket = socket;
            this.socket.NoDelay = true;
            this.RemoteAddress = (IPEndPoint) socket.RemoteEndPoint;
            this.connected = true;
        }

        /// <summary>
        /// A connection out to the address; what is sent before it connects waits for it.
        /// </summary>
        public TChannel(NetworkComponent network, IPEndPoint remoteAddress) : base(network)
        {
            this.socket = new Socket(remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            this.RemoteAddress = remoteAddress;
        }

        public override void Start()
        {
            if (this.connected)
            {
                // The task is discarded; its failures come out through the catch in ReadAsync.
                _ = this.ReadAsync();
                return;
            }

            _ = this.ConnectAsync();
        }

        private async Task ConnectAsync()
        {
            try
            {
                await this.socket.ConnectAsync(this.RemoteAddress).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                this.network.Post(() => this.OnError(ToError(e)));
                return;
            }

            // The flag is set on the posted side, and the Flush then sends whatever was queued
            // while connecting.
            this.network.Post(() =>
            {
                this.connected = true;
                this.Flush();
            });
            _ = this.ReadAsync();
        }

        private async Task ReadAsync()
        {
            int sizeLength = this.network.PacketSizeLength;
            byte[] head = new byte[sizeLength];
            try
            {
                while (true)
                {
                    await this.ReadExactly(head).ConfigureAwait(false);
                    // BitConverter reads the head in the machine's byte order; with a 2-byte head
                    // on a little-endian host, the bytes 0x05 0x00 mean a 5-byte packet.
                    int size = sizeLength == 2 ? BitConverter.ToUInt16(head, 0) : BitConverter.ToInt32(head, 0);
                    // Any size below 2 ends the loop as a protocol error; with a 4-byte head this
                    // also catches a negative size before new byte[size].
                    if (size < 2)
                    {
                        throw new SocketException((int) SocketError.ProtocolNotSupported);
                    }

                    // Each packet gets its own array because the posted callback uses it after the
                    // loop has moved on.
                    byte[] packet = new byte[size];
                    await this.ReadExactly(packet).ConfigureAwait(false);
                    this.network.Post(() => this.network.OnRead(this.SessionId, packet));
                }
            }
            catch (Exception e)
            {
                this.network.Post(() => this.OnError(ToError(e)));
            }
        }

        /// <summary>
        /// One ReceiveAsync may return fewer bytes than asked for, so this loops; a 0 means the
        /// peer closed and is reported as ConnectionReset.
        /// </summary>
        private async Task ReadExactly(byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int n = await this.socket.ReceiveAsync(new ArraySegment<byte>(buffer, offset, buffer.Length - offset), SocketFlags.None).ConfigureAwait(false);
                if (n == 0)
                {
                    throw new SocketException((int) SocketError.ConnectionReset);
                }

                offset += n;
            }
        }

        public override void Flush()
        {
            if (this.disposed || !this.connected || this.sending || this.pending.Count == 0)
            {
                return;
            }

            List<ArraySegment<byte>> buffers = new List<ArraySegment<byte>>(this.pending.Count);
            foreach (byte[] packet in this.pending)
            {
                buffers.Add(new ArraySegment<byte>(packet));
            }

            // pending is emptied before the send starts, so packets queued during the send wait
            // for the next Flush.
            this.pending.Clear();
            this.sending = true;
            _ = this.SendAsync(buffers);
        }

        private async Task SendAsync(List<ArraySegment<byte>> buffers)
        {
            try
            {
                // A socket sends the whole list before its task completes.
                await this.socket.SendAsync(buffers, SocketFlags.None).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                this.network.Post(() => this.OnError(ToError(e)));
                return;
            }

            // Clearing sending and calling Flush again sends anything that was queued while this
            // batch was in flight.
            this.network.Post(() =>
            {
                this.sending = false;
                this.Flush();
            });
        }

        private static int ToError(Exception e)
        {
            // Exceptions other than SocketException all map to the generic SocketError code.
            return e is SocketException socketException ? (int) socketException.SocketErrorCode : (int) SocketError.SocketError;
        }

        public override void Dispose()
        {
            // A second Dispose does nothing.
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;
            this.pending.Clear();
            try
            {
                // Shutdown is only tried on a connected socket, and its exception is swallowed so
                // that Close still runs.
                if (this.connected)
                {
                    this.socket.Shutdown(SocketShutdown.Both);
                }
            }
            catch (Exception)
            {
                // the peer may be gone already
            }

            this.socket.Close();
        }
    }
}
