using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The game server's side of the camp war: who is watching the map and the auction, each until
    /// the time its last query or subscription gave it.
    /// </summary>
    public class CampWarService : IPlayService
    {
        public int Id { get; init; }

        private readonly Dictionary<string, long> m_AuctionSubscribers = new();
        private readonly Dictionary<string, long> m_MapSubscribers = new();

        public void RegisterAuctionSubscriber(string guid, long now, int timeoutSeconds)
        {
            m_AuctionSubscribers[guid] = now + timeoutSeconds;
        }

        public void RegisterMapSubscriber(string guid, long now, int timeoutSeconds)
        {
            m_MapSubscribers[guid] = now + timeoutSeconds;
        }

        /// <summary>The subscribers whose window is still open; the expired ones are dropped.</summary>
        public List<string> GetActiveAuctionSubscribers(long now) => GetActive(m_AuctionSubscribers, now);

        public List<string> GetActiveMapSubscribers(long now) => GetActive(m_MapSubscribers, now);

        public void ClearAuctionRuntime() => m_AuctionSubscribers.Clear();

        public void ClearMapRuntime() => m_MapSubscribers.Clear();

        private static List<string> GetActive(Dictionary<string, long> subscribers, long now)
        {
            var active = new List<string>(subscribers.Count);
            var expired = new List<string>();
            foreach (var e in subscribers)
            {
                if (e.Value >= now) active.Add(e.Key);
                else expired.Add(e.Key);
            }
            foreach (var guid in expired)
            {
                subscribers.Remove(guid);
            }
            return active;
        }
    }
}
