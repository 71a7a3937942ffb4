/*
 * Keeps faction news and limits each faction to its newest MaxCount entries by id. RefreshNews
 * groups stored entries into per-faction lists sorted by ascending id, deletes the oldest beyond
 * the limit, records each faction's latest id, and returns the highest id seen. NewNews evicts the
 * first entry of a full list before adding the new one. It appends at the end, so the lists stay
 * ordered only when new ids are larger than existing ones. Callers read the lists through
 * GetFactionNews and GetLatestNewsId.
 */
using System;
using System.Collections.Generic;

namespace ETModel {
    public class AreaCampWarFactionNewsContainer : AGameplayContainer {

        /// <summary>
        /// Per-faction limit, not a limit on the whole container.
        /// </summary>
        public const int MaxCount = 50;

        /// <summary>
        /// Per-faction lists in ascending id order, oldest first; index 0 is what gets evicted.
        /// </summary>
        public readonly Dictionary<int, List<AreaCampWarFactionNews>> NewsByFaction = new Dictionary<int, List<AreaCampWarFactionNews>>();
        public readonly Dictionary<int, int> LatestNewsIdByFaction = new Dictionary<int, int>();

        public override string DataKey => AreaCampWar.SaveKey.FactionNews;

        public AreaCampWarFactionNewsContainer(DDomain domain, DData db) : base(domain, db) {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB) {
            return new AreaCampWarFactionNews(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// Clears storage and both caches together.
        /// </summary>
        public override void Clear() {
            base.Clear();
            NewsByFaction.Clear();
            LatestNewsIdByFaction.Clear();
        }

        /// <summary>
        /// Returns 0 when no news is stored.
        /// </summary>
        public int RefreshNews() {
            NewsByFaction.Clear();
            LatestNewsIdByFaction.Clear();
            int maxNewsId = 0;

            foreach (AreaCampWarFactionNews news in Values) {
                if (!NewsByFaction.TryGetValue(news.FactionId, out List<AreaCampWarFactionNews> factionNews)) {
                    factionNews = new List<AreaCampWarFactionNews>(MaxCount);
                    NewsByFaction.Add(news.FactionId, factionNews);
                }
                factionNews.Add(news);
                // The maximum is taken before trimming. Trimming removes the lowest ids, so the
                // maximum itself is never trimmed.
                if (news.Id > maxNewsId) {
                    maxNewsId = news.Id;
                }
            }

            // Only the lists and the other dictionary change inside this loop, so iterating
            // NewsByFaction stays valid.
            foreach (var kv in NewsByFaction) {
                var factionNews = kv.Value;
                factionNews.Sort((a, b) => a.Id.CompareTo(b.Id));

                // Example: 53 entries give an overflow of 3, so ids in positions 0 to 2 are
                // deleted from storage and the list, and 50 remain. A negative overflow skips both
                // steps.
                int overflow = factionNews.Count - MaxCount;
                for (int i = 0; i < overflow; i++) {
                    Remove(factionNews[i].Index);
                }
                if (overflow > 0) {
                    factionNews.RemoveRange(0, overflow);
                }

                if (factionNews.Count > 0) {
                    LatestNewsIdByFaction[kv.Key] = factionNews[factionNews.Count - 1].Id;
                }
            }

            return maxNewsId;
        }

        /// <summary>
        /// The id is supplied by the caller; this method neither checks it for uniqueness nor
        /// updates the profile's news counter.
        /// </summary>
        public AreaCampWarFactionNews NewNews(
                int id,
                int factionId,
                long time,
                int type,
                string actorId,
                string targetId) {
            if (!NewsByFaction.TryGetValue(factionId, out List<AreaCampWarFactionNews> factionNews)) {
                factionNews = new List<AreaCampWarFactionNews>(MaxCount);
                NewsByFaction.Add(factionId, factionNews);
            }

            // Example: with 50 entries already present, the oldest is removed from both the list
            // and storage, and the count stays at 50 after the add.
            if (factionNews.Count >= MaxCount) {
                var old = factionNews[0];
                factionNews.RemoveAt(0);
                Remove(old.Index);
            }

            // The keys match those read by AreaCampWarFactionNews's properties.
            var result = New(id.ToString(), new DData(
                    "p1", factionId,
                    "p2", time,
                    "p3", type,
                    "p4", actorId,
                    "p5", targetId)) as AreaCampWarFactionNews;
            factionNews.Add(result);
            LatestNewsIdByFaction[factionId] = id;
            return result;
        }

        /// <summary>
        /// 0 means the faction has no news.
        /// </summary>
        public int GetLatestNewsId(int factionId) {
            return LatestNewsIdByFaction.TryGetValue(factionId, out int latestId) ? latestId : 0;
        }

        /// <summary>
        /// Returns the live cached list behind a read-only interface, or an empty array for an
        /// unknown faction.
        /// </summary>
        public IReadOnlyList<AreaCampWarFactionNews> GetFactionNews(int factionId) {
            return NewsByFaction.TryGetValue(factionId, out List<AreaCampWarFactionNews> factionNews)
                    ? factionNews
                    : Array.Empty<AreaCampWarFactionNews>();
        }
    }
}
