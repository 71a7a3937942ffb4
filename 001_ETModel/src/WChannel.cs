/*
 * Carries a session over one WebSocket. A read loop gathers each whole message and hands it to the
 * network thread, which splits it into packets. Flush joins the pending packets into one binary
 * message and sends it. The sending flag keeps only one send in flight, and packets queued
 * meanwhile wait for the Flush that the finished send triggers. Any failure in either loop, and
 * any close frame, becomes an error posted to the network component.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace ETModel
{
    /// <summary>
    /// One WebSocket connection of a session: each binary message carries the packets (as AChannel has them) flushed
    /// at once, which the network's MultiPacketHandler splits. Reading and sending run on the thread pool and report
    /// back through the network component's queue.
    /// </summary>
    public sealed class WChannel : AChannel
    {
        private readonly WebOuterComponent web;
        private readonly WebSocket socket;
        /// <summary>
        /// Flush sets this, and it is cleared only on the network thread after a send succeeds.
        /// </summary>
        private bool sending;

        public WChannel(WebOuterComponent network, WebSocket socket, IPEndPoint remoteAddress) : base(network)
        {
            this.web = network;
            this.socket = socket;
            this.RemoteAddress = remoteAddress;
        }

        public override IPEndPoint RemoteAddress { get; }

        public override void Start()
        {
            // Not awaited, because the loop reports its own end through its catch.
            _ = this.ReadAsync();
        }

        private async Task ReadAsync()
        {
            // One 8 KB buffer is reused for every receive. A longer message arrives in several
            // parts, which are joined in the stream until EndOfMessage.
            byte[] buffer = new byte[8192];
            try
            {
                while (true)
                {
                    using MemoryStream message = new MemoryStream();
                    WebSocketReceiveResult result;
                    do
                    {
                        result = await this.socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            // A close frame is turned into an exception so that it leaves through
                            // the same catch as a broken connection.
                            throw new WebSocketException(WebSocketError.ConnectionClosedPrematurely);
                        }

                        message.Write(buffer, 0, result.Count);
                    }
                    while (!result.EndOfMessage);

                    // The bytes are copied out of the stream, so the posted callback still owns
                    // them after the stream is disposed.
                    byte[] bytes = message.ToArray();
                    this.network.Post(() => this.OnMessage(bytes));
                }
            }
            catch (Exception)
            {
                this.network.Post(() => this.OnError(ErrorCode.ERR_SessionDisposed));
            }
        }

        /// <summary>
        /// A message that is not whole packets closes the session, as a bad packet size does on TCP.
        /// </summary>
        private void OnMessage(byte[] message)
        {
            List<byte[]> packets;
            try
            {
                packets = this.web.MultiPacketHandler.Split(message, this.network.PacketSizeLength);
            }
            catch (Exception e)
            {
                Log.Warning($"bad message from {this.RemoteAddress}: {e.Message}");
                this.OnError((int) SocketError.ProtocolNotSupported);
                return;
            }

            foreach (byte[] packet in packets)
            {
                this.network.OnRead(this.SessionId, packet);
            }
        }

        /// <summary>
        /// The packets waiting go out as one binary message.
        /// </summary>
        public override void Flush()
        {
            if (this.disposed || this.sending || this.pending.Count == 0)
            {
                return;
            }

            using MemoryStream message = new MemoryStream();
            foreach (byte[] packet in this.pending)
            {
                message.Write(packet, 0, packet.Length);
            }

            this.pending.Clear();
            this.sending = true;
            _ = this.SendAsync(message.ToArray());
        }

        private async Task SendAsync(byte[] message)
        {
            try
            {
                await this.socket.SendAsync(new ArraySegment<byte>(message), WebSocketMessageType.Binary, true, CancellationToken.None).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // On failure sending stays set, so no further flush starts, and the posted error
                // closes the session.
                this.network.Post(() => this.OnError(ErrorCode.ERR_SessionDisposed));
                return;
            }

            // This is posted so that sending changes only on the network thread. The Flush then
            // sends whatever was queued during this send; for example, two packets added while the
            // first message was out go together as the next message.
            this.network.Post(() =>
            {
                this.sending = false;
                this.Flush();
            });
        }

        public override void Dispose()
        {
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;
            this.pending.Clear();
            // Abort ends the pending receive and send, so both loops leave through their catch
            // blocks.
            this.socket.Abort();
            this.socket.Dispose();
        }
    }
}
