using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using StackExchange.Redis;

namespace ETModel
{
    /// <summary>
    /// The redis calls of the admin part's files.
    /// </summary>
    public partial class RedisProxyComponent
    {
        /// <summary>
        /// Every field of the hash with its text (empty when there is no hash); the wait ends with the
        /// token.
        /// </summary>
        public async ETTask<Dictionary<string, string>> GetHashAllAsync(string hashId, CancellationToken cancellationToken)
        {
            HashEntry[] entries = await this.db.HashGetAllAsync(hashId).WaitAsync(cancellationToken);
            return entries.ToDictionary(e => (string) e.Name, e => (string) e.Value);
        }
    }
}
