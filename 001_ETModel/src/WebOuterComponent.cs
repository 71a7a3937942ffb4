/*
 * Accepts WebSocket connections through HttpListener and makes each one a session of this network
 * component. Awake starts the listener on one prefix and launches AcceptAsync, a loop that waits
 * for each HTTP request. The loop answers plain HTTP requests with 400 and upgrades the others.
 * For each upgraded socket it hands OnAccept to the component through Post, and OnAccept turns the
 * channel into a session. Dispose closes the listener, which ends the loop through its first
 * catch.
 */
using System;
using System.Net;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace ETModel
{
    /// <summary>
    /// The clients' network on WebSockets (.NET's HttpListener): it accepts WebSocket requests on its prefix, each a
    /// session whose messages are packed and dispatched as on the TCP network (NetOuterComponent).
    /// </summary>
    public class WebOuterComponent : NetworkComponent
    {
        private HttpListener listener;

        public IMultiPacketHandler MultiPacketHandler { get; set; }

        /// <summary>
        /// The base Awake runs first, with the protocol and packet size length. The prefix must be
        /// one HttpListener accepts, ending in "/", or Prefixes.Add throws before Start.
        /// </summary>
        public void Awake(NetworkProtocol protocol, string prefix, int packetSizeLength)
        {
            this.Awake(protocol, packetSizeLength);
            this.listener = new HttpListener();
            this.listener.Prefixes.Add(prefix);
            this.listener.Start();
            // The accept loop is started without awaiting, so Awake returns while the loop keeps
            // running.
            _ = this.AcceptAsync(this.listener);
        }

        private async Task AcceptAsync(HttpListener httpListener)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await httpListener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // closed with the component
                    return;
                }

                // Requests that are not WebSocket requests get 400 and are closed, and the loop
                // goes back to waiting.
                if (!context.Request.IsWebSocketRequest)
                {
                    context.Response.StatusCode = 400;
                    context.Response.Close();
                    continue;
                }

                try
                {
                    // The null subprotocol accepts without negotiating one. A failed handshake is
                    // only logged, and the loop carries on with the next request.
                    HttpListenerWebSocketContext webSocket = await context.AcceptWebSocketAsync(null).ConfigureAwait(false);
                    this.Post(() => this.OnAccept(new WChannel(this, webSocket.WebSocket, context.Request.RemoteEndPoint)));
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        /// <summary>
        /// OnAccept runs later than the accept, through Post, so the component may already be
        /// disposed. In that case the new channel is dropped.
        /// </summary>
        private void OnAccept(WChannel channel)
        {
            if (this.IsDisposed)
            {
                channel.Dispose();
                return;
            }

            // Every accepted connection becomes a session that carries an AuthComponent.
            this.Add(channel).AddComponent<AuthComponent>();
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            // The base is disposed before the listener is closed.
            base.Dispose();
            this.listener?.Close();
            this.listener = null;
        }
    }
}
