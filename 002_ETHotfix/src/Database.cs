/*
 * Reads and writes per-role and per-legion data in Redis, one Redis key per top-level entry, each
 * key built by RedisConst.GenerateKey from the owner's guid and the entry name. Role data lives in
 * Redis.USER and legion data is read from Redis.COMMON, while RemoveFieldsAsync uses whichever
 * proxy it is given. Loads return a DData keyed by the bare entry names, the same shape the save
 * and import methods take in.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class Database
    {
        /// <summary>
        /// Shared instance; the class keeps no state of its own.
        /// </summary>
        public static Database Instance = new Database();

        /// <summary>
        /// 保存玩家数据
        /// </summary>
        public async ETTask SetRoleDataAsync(string guid, DData data)
        {
            if (data != null && data.Count > 0)
            {
                // length first sizes the arrays, then is reset and reused as the write index, so
                // keys[i] and vals[i] always belong to the same entry.
                var length = data.Count;
                var keys = new string[length];
                var vals = new DData[length];
                length = 0;
                foreach (var kvp in data)
                {
                    keys[length] = RedisConst.GenerateKey(guid, kvp.Key);
                    // A value that is not a DData is passed on as null here, unlike the import
                    // path, which skips such entries.
                    vals[length] = kvp.Value as DData;
                    ++length;
                }
                await Redis.USER.SaveDDataAsync(keys, vals);
            }
        }

        /// <summary>
        /// Deletes from a domain's stored hashes the fields its objects removed since its last save
        /// (a save merges each object into its hash, so they would come back at the next load).
        /// </summary>
        public async ETTask RemoveFieldsAsync(RedisProxyComponent redis, string guid, DDomain domain)
        {
            // Each removed field costs one awaited hash delete, run one after another; pair.Key
            // names the entry and pair.Value lists its removed fields.
            foreach (var pair in domain.TakeRemoved())
            {
                foreach (string field in pair.Value)
                {
                    await redis.RemoveHashAsync(RedisConst.GenerateKey(guid, pair.Key), field);
                }
            }
        }

        /// <summary>
        /// 导入玩家数据, 清理所有数据后导入
        /// </summary>
        public async ETTask ImportRoleDataAsync(string guid, DData data)
        {
            if (data != null && data.Count > 0)
            {
                var keys = new List<string>();
                foreach (var key in RedisConst.RoleAutoLoadKeys)
                {
                    keys.Add(RedisConst.GenerateKey(guid, key));
                }
                // Every auto-load key is deleted before writing, so entries absent from data end
                // up gone rather than keeping old values; with null or empty data nothing is
                // deleted.
                await Redis.USER.RemoveKeysAsync(keys);

                keys = new List<string>();
                var vals = new List<DData>();
                foreach (var kvp in data)
                {
                    if (kvp.Value is DData d)
                    {
                        keys.Add(RedisConst.GenerateKey(guid, kvp.Key));
                        vals.Add(d);
                    }
                }
                if (keys.Count > 0)
                {
                    await Redis.USER.SaveDDataAsync(keys.ToArray(), vals.ToArray());
                }
            }
        }

        /// <summary>删除玩家数据</summary>
        public async ETTask RemoveRoleDataAsync(string guid, params string[] keys)
        {
            var newkeys = new string[keys.Length];
            for (int i = 0; i < keys.Length; ++i)
            {
                newkeys[i] = RedisConst.GenerateKey(guid, keys[i]);
            }
            // With no keys given, an empty array is still passed to RemoveKeysAsync.
            await Redis.USER.RemoveKeysAsync(newkeys);
        }

        /// <summary>
        /// 加载玩家数据
        /// </summary>
        public async ETTask<DData> LoadRoleDataAsync(string guid)
        {
            var keys = new string[RedisConst.RoleAutoLoadKeys.Length];
            for (int i = 0; i < keys.Length; ++i)
            {
                keys[i] = RedisConst.GenerateKey(guid, RedisConst.RoleAutoLoadKeys[i]);
            }
            // Results come back in key order, so data[i] matches RoleAutoLoadKeys[i].
            var data = await Redis.USER.LoadDDatasAsync(keys);
            // Only the first entry is tested: if it is null the method returns null even when
            // later ones hold data, while later nulls are kept, e.g. keys a, b with results X,
            // null give {a: X, b: null}.
            if (data[0] == null) return null;
            DData player = new DData(data.Length);
            for (int i = 0; i < data.Length; i++)
            {
                player[RedisConst.RoleAutoLoadKeys[i]] = data[i];
            }

            return player;
        }

        /// <summary>
        /// 加载军团数据
        /// </summary>
        public async ETTask<DData> LoadLegionDataAsync(string guid)
        {
            var keys = new string[RedisConst.LegionAutoLoadKeys.Length];
            for (int i = 0; i < keys.Length; ++i)
            {
                keys[i] = RedisConst.GenerateKey(guid, RedisConst.LegionAutoLoadKeys[i]);
            }
            // Same steps as LoadRoleDataAsync, but over LegionAutoLoadKeys in Redis.COMMON,
            // including the null return when the first entry is missing.
            var data = await Redis.COMMON.LoadDDatasAsync(keys);
            if (data[0] == null) return null;
            var player = new DData(data.Length);
            for (int i = 0; i < data.Length; i++)
            {
                player[RedisConst.LegionAutoLoadKeys[i]] = data[i];
            }

            return player;
        }
    }
}
