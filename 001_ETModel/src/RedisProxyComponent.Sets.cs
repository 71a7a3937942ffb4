using System;
using System.Collections.Generic;
using System.Linq;
using StackExchange.Redis;

namespace ETModel
{
    /// <summary>
    /// The sorted-set, set and key-pattern calls of the ranking boards and the legions. Ranks and indexes are
    /// 0-based; "Desc" reads from the highest score down.
    /// </summary>
    public partial class RedisProxyComponent
    {
        public async ETTask<bool> SafeAddItemToSortedSetAsync(string setId, string value, long score)
        {
            try
            {
                return await this.db.SortedSetAddAsync(setId, value, score);
            }
            catch (RedisException e)
            {
                Log.Error($"redis zadd {setId}: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Whether the member was new; false when the connection fails (logged).
        /// </summary>
        public async ETTask<bool> SafeAddItemToSetAsync(string setId, string value)
        {
            try
            {
                return await this.db.SetAddAsync(setId, value);
            }
            catch (RedisException e)
            {
                Log.Error($"redis sadd {setId}: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// How many members were new; -1 when the connection fails (logged).
        /// </summary>
        public async ETTask<long> SafeAddRangeToSetAsync(string setId, List<string> values)
        {
            try
            {
                return await this.db.SetAddAsync(setId, values.Select(v => (RedisValue) v).ToArray());
            }
            catch (RedisException e)
            {
                Log.Error($"redis sadd {setId}: {e.Message}");
                return -1;
            }
        }

        public async ETTask<bool> RemoveItemFromSetAsync(string setId, string value)
        {
            return await this.db.SetRemoveAsync(setId, value);
        }

        /// <summary>
        /// As RemoveItemFromSetAsync, but a failing connection is logged and gives false.
        /// </summary>
        public async ETTask<bool> SafeRemoveItemFromSetAsync(string setId, string value)
        {
            try
            {
                return await this.RemoveItemFromSetAsync(setId, value);
            }
            catch (RedisException e)
            {
                Log.Error($"redis srem {setId}: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// The members of the set (empty when there is none).
        /// </summary>
        public async ETTask<HashSet<string>> GetAllItemsFromSetAsync(string setId)
        {
            RedisValue[] values = await this.db.SetMembersAsync(setId);
            return new HashSet<string>(values.Select(v => (string) v));
        }

        public ETTask<long> SafeAddRangeToSortedSetAsync(string setId, IDictionary<string, long> scores)
        {
            return this.SafeAddRangeToSortedSetAsync(setId, scores.Select(kv => new SortedSetEntry(kv.Key, kv.Value)).ToArray());
        }

        public ETTask<long> SafeAddRangeToSortedSetAsync(string setId, IDictionary<string, double> scores)
        {
            return this.SafeAddRangeToSortedSetAsync(setId, scores.Select(kv => new SortedSetEntry(kv.Key, kv.Value)).ToArray());
        }

        /// <summary>
        /// How many members were new; -1 when the connection fails (logged).
        /// </summary>
        private async ETTask<long> SafeAddRangeToSortedSetAsync(string setId, SortedSetEntry[] entries)
        {
            try
            {
                return entries.Length == 0 ? 0 : await this.db.SortedSetAddAsync(setId, entries);
            }
            catch (RedisException e)
            {
                Log.Error($"redis zadd {setId}: {e.Message}");
                return -1;
            }
        }

        /// <summary>
        /// The member's new score; -1 when the connection fails (logged).
        /// </summary>
        public async ETTask<long> SafeIncrementItemInSortedSetAsync(string setId, string value, long incrementBy)
        {
            try
            {
                return (long) await this.db.SortedSetIncrementAsync(setId, value, incrementBy);
            }
            catch (RedisException e)
            {
                Log.Error($"redis zincrby {setId}: {e.Message}");
                return -1;
            }
        }

        public async ETTask<bool> RemoveItemFromSortedSetAsync(string setId, string value)
        {
            return await this.db.SortedSetRemoveAsync(setId, value);
        }

        /// <summary>
        /// Removes the members from index minRank to maxRank (lowest score first); how many went.
        /// </summary>
        public async ETTask<long> RemoveRangeFromSortedSetAsync(string setId, long minRank, long maxRank)
        {
            return await this.db.SortedSetRemoveRangeByRankAsync(setId, minRank, maxRank);
        }

        public async ETTask<bool> RemoveKeyAsync(string key)
        {
            return await this.db.KeyDeleteAsync(key);
        }

        /// <summary>
        /// As RemoveKeyAsync, but a failing connection is logged and gives false.
        /// </summary>
        public async ETTask<bool> SafeRemoveKeyAsync(string key)
        {
            try
            {
                return await this.RemoveKeyAsync(key);
            }
            catch (RedisException e)
            {
                Log.Error($"redis del {key}: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// The member's index from the highest score down, -1 when it is not in the set.
        /// </summary>
        public async ETTask<long> GetItemIndexInSortedSetDescAsync(string setId, string value)
        {
            long? index = await this.db.SortedSetRankAsync(setId, value, Order.Descending);
            return index ?? -1;
        }

        /// <summary>
        /// The member's score, NaN when it is not in the set.
        /// </summary>
        public async ETTask<double> GetItemScoreInSortedSetAsync(string setId, string value)
        {
            double? score = await this.db.SortedSetScoreAsync(setId, value);
            return score ?? double.NaN;
        }

        public async ETTask<long> GetSortedSetCountAsync(string setId)
        {
            return await this.db.SortedSetLengthAsync(setId);
        }

        /// <summary>
        /// The members from index fromRank to toRank (highest score first) with their scores, in
        /// that order.
        /// </summary>
        public async ETTask<IDictionary<string, double>> GetRangeWithScoresFromSortedSetDescAsync(string setId, long fromRank, long toRank)
        {
            return ToDictionary(await this.db.SortedSetRangeByRankWithScoresAsync(setId, fromRank, toRank, Order.Descending));
        }

        /// <summary>
        /// The members whose score lies between the two scores (either order), highest first.
        /// </summary>
        public async ETTask<IDictionary<string, double>> GetRangeWithScoresFromSortedSetByHighestScoreAsync(string setId, double fromScore, double toScore)
        {
            return ToDictionary(await this.db.SortedSetRangeByScoreWithScoresAsync(setId, Math.Min(fromScore, toScore), Math.Max(fromScore, toScore), Exclude.None, Order.Descending));
        }

        public async ETTask<IDictionary<string, double>> GetAllWithScoresFromSortedSetAsync(string setId)
        {
            return ToDictionary(await this.db.SortedSetRangeByRankWithScoresAsync(setId, 0, -1, Order.Descending));
        }

        /// <summary>
        /// Replaces the set toSetId by a copy of fromSetId; the size of the copy.
        /// </summary>
        public async ETTask<long> CopySortedSetAsync(string toSetId, string fromSetId)
        {
            return await this.db.SortedSetCombineAndStoreAsync(SetOperation.Union, toSetId, new RedisKey[] { fromSetId });
        }

        private static IDictionary<string, double> ToDictionary(SortedSetEntry[] entries)
        {
            Dictionary<string, double> result = new Dictionary<string, double>(entries.Length);
            foreach (SortedSetEntry entry in entries)
            {
                result[entry.Element] = entry.Score;
            }

            return result;
        }
    }
}
