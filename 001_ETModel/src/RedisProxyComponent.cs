using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using StackExchange.Redis;

namespace ETModel
{
    [ObjectSystem]
    public class RedisProxyComponentAwakeSystem : AwakeSystem<RedisProxyComponent, RedisConfig>
    {
        public override void Awake(RedisProxyComponent self, RedisConfig config)
        {
            self.Awake(config);
        }
    }

    /// <summary>
    /// One connection to a Redis server and db (StackExchange.Redis), with the calls the server makes on it.
    /// </summary>
    public partial class RedisProxyComponent : Component
    {
        public RedisConfig Config;
        private ConnectionMultiplexer connection;
        private IDatabase db;

        public void Awake(RedisConfig config)
        {
            this.Config = config;
            ConfigurationOptions options = new ConfigurationOptions { Password = config.Password, DefaultDatabase = config.DbNo, AbortOnConnectFail = false };
            options.EndPoints.Add(config.Host, config.Port);
            this.connection = ConnectionMultiplexer.Connect(options);
            this.db = this.connection.GetDatabase();
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            this.connection?.Dispose();
            this.connection = null;
            this.db = null;
        }

        private Task<RedisResult> EvalAsync(string name, string[] keys, string[] args)
        {
            return this.db.ScriptEvaluateAsync(Redis.GetScript(name), keys?.Select(k => (RedisKey) k).ToArray(), args?.Select(a => (RedisValue) a).ToArray());
        }

        /// <summary>
        /// The script's integer result; a script that returns nothing gives 0.
        /// </summary>
        public async ETTask<long> EvalAsIntAsync(string name, string[] keys, string[] args = null)
        {
            RedisResult result = await this.EvalAsync(name, keys, args);
            return result.IsNull ? 0 : (long) result;
        }

        /// <summary>
        /// As EvalAsIntAsync, but a failing script or connection is logged and gives -1.
        /// </summary>
        public async ETTask<long> SafeEvalAsIntAsync(string name, string[] keys, string[] args = null)
        {
            try
            {
                return await this.EvalAsIntAsync(name, keys, args);
            }
            catch (RedisException e)
            {
                Log.Error($"redis {name}: {e.Message}");
                return -1;
            }
        }

        public async ETTask<string> EvalAsStringAsync(string name, string[] keys, string[] args = null)
        {
            return (string) await this.EvalAsync(name, keys, args);
        }

        /// <summary>
        /// As EvalAsStringAsync, but a failing script or connection is logged and gives null.
        /// </summary>
        public async ETTask<string> SafeEvalAsStringAsync(string name, string[] keys, string[] args = null)
        {
            try
            {
                return await this.EvalAsStringAsync(name, keys, args);
            }
            catch (RedisException e)
            {
                Log.Error($"redis {name}: {e.Message}");
                return null;
            }
        }

        public async ETTask<List<string>> EvalAsListAsync(string name, string[] keys, string[] args = null)
        {
            RedisResult result = await this.EvalAsync(name, keys, args);
            return result.IsNull ? null : ((string[]) result).ToList();
        }

        public async ETTask<string> GetHashAsync(string hashId, string key)
        {
            return await this.db.HashGetAsync(hashId, key);
        }

        public async ETTask SetHashAsync(string hashId, string key, string value)
        {
            await this.db.HashSetAsync(hashId, key, value);
        }

        /// <summary>
        /// Every field of the hash with its text (empty when there is no hash).
        /// </summary>
        /// <summary>
        /// As SetHashAsync, but a failing connection is logged instead of thrown.
        /// </summary>
        public async ETTask SafeSetHashAsync(string hashId, string key, string value)
        {
            try
            {
                await this.SetHashAsync(hashId, key, value);
            }
            catch (RedisException e)
            {
                Log.Error($"redis set {hashId} {key}: {e.Message}");
            }
        }

        public async ETTask SetMultiHashAsync(string hashId, Dictionary<string, string> values)
        {
            await this.db.HashSetAsync(hashId, values.Select(kv => new HashEntry(kv.Key, kv.Value)).ToArray());
        }

        /// <summary>
        /// As SetMultiHashAsync, but a failing connection is logged instead of thrown.
        /// </summary>
        public async ETTask SafeSetMultiHashAsync(string hashId, Dictionary<string, string> values)
        {
            try
            {
                await this.SetMultiHashAsync(hashId, values);
            }
            catch (RedisException e)
            {
                Log.Error($"redis set {hashId}: {e.Message}");
            }
        }

        public async ETTask<bool> ContainsHashEntryAsync(string hashId, string key)
        {
            return await this.db.HashExistsAsync(hashId, key);
        }

        /// <summary>
        /// The text of the key, null when there is none.
        /// </summary>
        public async ETTask<string> GetValueAsync(string key)
        {
            return await this.db.StringGetAsync(key);
        }

        /// <summary>
        /// Sets the key's text; a failing connection is logged instead of thrown.
        /// </summary>
        public async ETTask SafeSetValueAsync(string key, string value)
        {
            try
            {
                await this.db.StringSetAsync(key, value);
            }
            catch (RedisException e)
            {
                Log.Error($"redis set {key}: {e.Message}");
            }
        }

        public async ETTask<Dictionary<string, string>> GetHashAllAsync(string hashId)
        {
            HashEntry[] entries = await this.db.HashGetAllAsync(hashId);
            return entries.ToDictionary(e => (string) e.Name, e => (string) e.Value);
        }

        /// <summary>
        /// Whether the field was there and is now removed.
        /// </summary>
        public async ETTask<bool> RemoveHashAsync(string hashId, string key)
        {
            return await this.db.HashDeleteAsync(hashId, key);
        }

        public async ETTask RemoveMultiHashAsync(string hashId, string[] keys)
        {
            await this.db.HashDeleteAsync(hashId, keys.Select(k => (RedisValue) k).ToArray());
        }

        /// <summary>
        /// The number of fields of the hash (0 when there is none).
        /// </summary>
        public async ETTask<long> GetHashCountAsync(string hashId)
        {
            return await this.db.HashLengthAsync(hashId);
        }

        /// <summary>
        /// As RemoveMultiHashAsync, but a failing connection is logged instead of thrown.
        /// </summary>
        public async ETTask SafeRemoveMultiHashAsync(string hashId, List<string> keys)
        {
            try
            {
                await this.RemoveMultiHashAsync(hashId, keys.ToArray());
            }
            catch (RedisException e)
            {
                Log.Error($"redis remove {hashId}: {e.Message}");
            }
        }

        /// <summary>
        /// Removes every key that matches the pattern (redis glob: '*', '?', '[...]').
        /// </summary>
        public async ETTask RemoveByRegexAsync(string pattern)
        {
            List<RedisKey> keys = new List<RedisKey>();
            foreach (System.Net.EndPoint endPoint in this.connection.GetEndPoints())
            {
                await foreach (RedisKey key in this.connection.GetServer(endPoint).KeysAsync(this.Config.DbNo, pattern))
                {
                    keys.Add(key);
                }
            }

            if (keys.Count > 0)
            {
                await this.db.KeyDeleteAsync(keys.ToArray());
            }
        }

        /// <summary>
        /// As RemoveHashAsync, but a failing connection is logged and gives false.
        /// </summary>
        public async ETTask<bool> SafeRemoveHashAsync(string hashId, string key)
        {
            try
            {
                return await this.RemoveHashAsync(hashId, key);
            }
            catch (RedisException e)
            {
                Log.Error($"redis remove {hashId} {key}: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Each bag is a hash: its keys are the fields, each value in Redis.Serialize form. Fields
        /// not in the bag are kept.
        /// </summary>
        public async ETTask SaveDDataAsync(string[] keys, DData[] vals)
        {
            IBatch batch = this.db.CreateBatch();
            List<Task> tasks = new List<Task>(keys.Length);
            for (int i = 0; i < keys.Length; ++i)
            {
                if (vals[i] != null && vals[i].Count > 0)
                {
                    tasks.Add(batch.HashSetAsync(keys[i], vals[i].Select(kv => new HashEntry(kv.Key, Redis.Serialize(kv.Value))).ToArray()));
                }
            }
            batch.Execute();
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// One bag a key, null where the hash does not exist.
        /// </summary>
        public async ETTask<DData[]> LoadDDatasAsync(string[] keys)
        {
            IBatch batch = this.db.CreateBatch();
            Task<HashEntry[]>[] tasks = keys.Select(key => batch.HashGetAllAsync(key)).ToArray();
            batch.Execute();
            HashEntry[][] hashes = await Task.WhenAll(tasks);
            DData[] datas = new DData[keys.Length];
            for (int i = 0; i < keys.Length; ++i)
            {
                if (hashes[i].Length > 0)
                {
                    datas[i] = new DData(hashes[i].Length);
                    foreach (HashEntry entry in hashes[i])
                    {
                        datas[i][entry.Name] = Serializer.JsonText.Deserialize(entry.Value);
                    }
                }
            }
            return datas;
        }

        public ETTask SaveDDataAsync(string key, DData data)
        {
            return this.SaveDDataAsync(new[] { key }, new[] { data });
        }

        public async ETTask<DData> LoadDDataAsync(string key)
        {
            return (await this.LoadDDatasAsync(new[] { key }))[0];
        }

        /// <summary>
        /// The fields' texts in the order asked, null where a field is missing.
        /// </summary>
        public async ETTask<List<string>> GetMultiHashAsync(string hashId, string[] keys)
        {
            RedisValue[] values = await this.db.HashGetAsync(hashId, keys.Select(k => (RedisValue) k).ToArray());
            return values.Select(v => (string) v).ToList();
        }

        public async ETTask RemoveKeysAsync(IEnumerable<string> keys)
        {
            await this.db.KeyDeleteAsync(keys.Select(k => (RedisKey) k).ToArray());
        }

        /// <summary>
        /// Sets the field only when the hash does not hold it yet; whether it was set.
        /// </summary>
        public async ETTask<bool> SetHashIfNotExistsAsync(string hashId, string key, string value)
        {
            return await this.db.HashSetAsync(hashId, key, value, When.NotExists);
        }

        /// <summary>
        /// As SaveDDataAsync, but a failing connection is logged, not thrown.
        /// </summary>
        public async ETTask SafeSaveDDataAsync(string key, DData data)
        {
            try
            {
                await this.SaveDDataAsync(key, data);
            }
            catch (RedisException e)
            {
                Log.Error($"redis save {key}: {e.Message}");
            }
        }

        /// <summary>
        /// Writes the bag's fields into the hash, keeping the others: the same as SafeSaveDDataAsync.
        /// </summary>
        public ETTask SafeUpdateDDataAsync(string key, DData data)
        {
            return this.SafeSaveDDataAsync(key, data);
        }
    }
}
