using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Runs admin operations sent to this server: Proxy is rebuilt on each hotfix load, History
    /// keeps the last request version seen per type.
    /// </summary>
    public class AdminComponent : SingleComponent<AdminComponent>
    {
        public IAdminApi Proxy;
        public readonly Dictionary<int, long> History = new Dictionary<int, long>();
    }
}
