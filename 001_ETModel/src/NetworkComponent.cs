using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace ETModel
{
    /// <summary>
    /// The sessions of one network: those accepted on the address it listens on, and those it
    /// opens with Create. Socket work reports back through Post, and Update runs it on the frame
    /// thread, so sessions, packers and dispatchers are only used there.
    /// </summary>
    public abstract class NetworkComponent : Component
    {
        public NetworkProtocol Protocol { get; private set; }

        public int PacketSizeLength { get; private set; }

        public IMessagePacker MessagePacker { get; set; }

        public IMessageDispatcher MessageDispatcher { get; set; }

        private readonly Dictionary<long, Session> sessions = new Dictionary<long, Session>();
        private readonly ConcurrentQueue<Action> events = new ConcurrentQueue<Action>();
        private readonly HashSet<AChannel> needFlush = new HashSet<AChannel>();
        private Socket acceptor;

        public int Count => this.sessions.Count;

        /// <summary>
        /// A network that only connects out.
        /// </summary>
        public void Awake(NetworkProtocol protocol, int packetSizeLength)
        {
            this.Protocol = protocol;
            this.PacketSizeLength = packetSizeLength;
        }

        /// <summary>
        /// A network that also accepts sessions on the address.
        /// </summary>
        public void Awake(NetworkProtocol protocol, IPEndPoint ipEndPoint, int packetSizeLength)
        {
            this.Awake(protocol, packetSizeLength);
            this.acceptor = new Socket(ipEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            this.acceptor.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            this.acceptor.Bind(ipEndPoint);
            this.acceptor.Listen(1000);
            _ = this.AcceptAsync(this.acceptor);
        }

        private async Task AcceptAsync(Socket listener)
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = await listener.AcceptAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // closed with the component
                    return;
                }

                this.Post(() => this.OnAccept(socket));
            }
        }

        private void OnAccept(Socket socket)
        {
            if (this.IsDisposed)
            {
                socket.Close();
                return;
            }

            this.Add(new TChannel(this, socket)).AddComponent<AuthComponent>();
        }

        protected Session Add(AChannel channel)
        {
            Session session = ComponentFactory.CreateWithParent<Session>(this, false);
            session.Channel = channel;
            channel.SessionId = session.Id;
            this.sessions.Add(session.Id, session);
            channel.Start();
            return session;
        }

        /// <summary>
        /// Opens a session to the address; messages sent on it wait until it connects.
        /// </summary>
        public virtual Session Create(IPEndPoint ipEndPoint)
        {
            return this.Add(new TChannel(this, ipEndPoint));
        }

        public Session Get(long id)
        {
            this.sessions.TryGetValue(id, out Session session);
            return session;
        }

        /// <summary>
        /// Called by a session as it is disposed.
        /// </summary>
        public virtual void Remove(long id)
        {
            if (!this.sessions.Remove(id, out Session session))
            {
                return;
            }

            this.needFlush.Remove(session.Channel);
            session.Channel.Dispose();
        }

        /// <summary>
        /// Runs the action on the frame thread, at the next Update.
        /// </summary>
        public void Post(Action action)
        {
            this.events.Enqueue(action);
        }

        public void NeedFlush(AChannel channel)
        {
            this.needFlush.Add(channel);
        }

        public void OnRead(long sessionId, byte[] packet)
        {
            Session session = this.Get(sessionId);
            if (session == null)
            {
                return;
            }

            try
            {
                session.Run(packet);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        public void OnError(long sessionId, int error)
        {
            Session session = this.Get(sessionId);
            if (session == null)
            {
                return;
            }

            session.Error = error;
            session.Dispose();
        }

        /// <summary>
        /// Whether the checksum a session sent is the one of its id and time under the settings'
        /// AuthKey: the lowercase hex MD5 of id, time and key written one after another.
        /// </summary>
        public bool Auth(int id, long time, string checksum)
        {
            return string.Equals(Checksum(id, time), checksum, StringComparison.Ordinal);
        }

        public static string Checksum(int id, long time)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes($"{id}{time}{App.Options.Settings?.AuthKey}")));
        }

        public void Update()
        {
            int count = this.events.Count;
            while (count-- > 0 && this.events.TryDequeue(out Action action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }

            if (this.needFlush.Count == 0)
            {
                return;
            }

            foreach (AChannel channel in this.needFlush)
            {
                channel.Flush();
            }

            this.needFlush.Clear();
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            base.Dispose();
            this.acceptor?.Close();
            this.acceptor = null;
            foreach (Session session in this.sessions.Values.ToArray())
            {
                session.Dispose();
            }
        }
    }
}
