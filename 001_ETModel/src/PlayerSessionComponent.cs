using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// The online players' sessions by ActorId.
    /// </summary>
    public class PlayerSessionComponent : SingleComponent<PlayerSessionComponent>
    {
        private readonly Dictionary<long, PlayerSession> sessions = new Dictionary<long, PlayerSession>();

        public int Count => this.sessions.Count;

        /// <summary>
        /// Takes the player's place from any session it had before.
        /// </summary>
        public void Add(PlayerSession session)
        {
            this.sessions[session.Player.ActorId] = session;
        }

        /// <summary>
        /// Only when it is still the player's session here.
        /// </summary>
        public void Remove(PlayerSession session)
        {
            long actorId = session.Player?.ActorId ?? 0;
            if (this.sessions.TryGetValue(actorId, out PlayerSession exist) && exist == session)
            {
                this.sessions.Remove(actorId);
            }
        }

        public PlayerSession Get(long actorId)
        {
            return this.sessions.TryGetValue(actorId, out PlayerSession session) ? session : null;
        }

        public PlayerSession[] GetAll()
        {
            return this.sessions.Values.ToArray();
        }

        public long[] GetIds()
        {
            return this.sessions.Keys.ToArray();
        }
    }
}
