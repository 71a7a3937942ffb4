using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 全服成就: the best score reached on this dist in each rank type, and who reached it first;
    /// the server achievements are measured against it.
    /// </summary>
    public class ServerAchieveComponent : SingleComponent<ServerAchieveComponent>
    {
        // Redis hash guessed: nothing else names it.
        public const string HASH_KEY = "ServerAchieve";

        public readonly Dictionary<int, long> Scores = new Dictionary<int, long>();

        public readonly Dictionary<int, string> Holders = new Dictionary<int, string>();
    }
}
