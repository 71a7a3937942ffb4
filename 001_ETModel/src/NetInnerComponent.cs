using System;
using System.Collections.Generic;
using System.Net;

namespace ETModel
{
    /// <summary>
    /// The network between servers; one session per address it talks to.
    /// </summary>
    public class NetInnerComponent : NetworkComponent
    {
        public AppType AppType;

        private readonly Dictionary<IPEndPoint, Session> addressSessions = new Dictionary<IPEndPoint, Session>();

        /// <summary>
        /// The session to the address, opened on first use and again after it closed; it sends its
        /// InnerAuth first and holds an AuthComponent until the peer answers InnerAuthed.
        /// </summary>
        public Session Get(IPEndPoint ipEndPoint)
        {
            if (this.addressSessions.TryGetValue(ipEndPoint, out Session session))
            {
                return session;
            }

            session = this.Create(ipEndPoint);
            session.AddComponent<AuthComponent>();
            long time = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            session.Send(new InnerAuth { Id = App.AppId, Time = time, Checksum = Checksum(App.AppId, time) });
            this.addressSessions.Add(ipEndPoint, session);
            return session;
        }

        public override void Remove(long id)
        {
            Session session = this.Get(id);
            if (session != null && this.addressSessions.TryGetValue(session.RemoteAddress, out Session byAddress) && byAddress == session)
            {
                this.addressSessions.Remove(session.RemoteAddress);
            }

            base.Remove(id);
        }
    }
}
