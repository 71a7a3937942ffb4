using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Keeps the dist's best score of each rank type (ServerAchieveComponent), saved in its Redis
    /// hash as type: "score,guid".
    /// </summary>
    public static class ServerAchieveSystem
    {
        public static void Awake(ServerAchieveComponent self)
        {
            LoadAsync(self).Coroutine();
        }

        /// <summary>
        /// Nothing of the component calls hotfix code, so a reload keeps it as it is.
        /// </summary>
        public static void Load(ServerAchieveComponent self)
        {
        }

        private static async ETTask LoadAsync(ServerAchieveComponent self)
        {
            Dictionary<string, string> saved = await Redis.COMMON.GetHashAllAsync(ServerAchieveComponent.HASH_KEY);
            if (saved == null)
            {
                return;
            }
            foreach (var pair in saved)
            {
                string[] parts = pair.Value.Split(',', 2);
                if (!int.TryParse(pair.Key, out int type) || !long.TryParse(parts[0], out long score))
                {
                    continue;
                }
                self.Scores[type] = score;
                self.Holders[type] = parts.Length > 1 ? parts[1] : null;
            }
        }

        public static void TryInsert(ServerAchieveComponent self, Role role, int type, long score)
        {
            TryInsert(self, role.Guid, type, score);
        }

        /// <summary>
        /// A score above the type's best becomes the new best. Without the component (a server
        /// that keeps none) nothing is kept.
        /// </summary>
        public static void TryInsert(ServerAchieveComponent self, string guid, int type, long score)
        {
            if (self == null || (self.Scores.TryGetValue(type, out long best) && best >= score))
            {
                return;
            }
            self.Scores[type] = score;
            self.Holders[type] = guid;
            Redis.COMMON.SafeSetHashAsync(ServerAchieveComponent.HASH_KEY, type.ToString(), $"{score},{guid}").Coroutine();
        }
    }
}
