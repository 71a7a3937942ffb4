using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The Redis connections by role name, and the Lua scripts by class name. Roles whose configs
    /// are equal (same host, port and db) share one connection.
    /// </summary>
    public static class Redis
    {
        private static readonly Dictionary<string, RedisProxyComponent> s_Connections = new Dictionary<string, RedisProxyComponent>();
        private static readonly Dictionary<RedisConfig, RedisProxyComponent> s_Proxies = new Dictionary<RedisConfig, RedisProxyComponent>();
        private static readonly Dictionary<string, ARedisLua> s_Scripts = new Dictionary<string, ARedisLua>();

        public static RedisProxyComponent COMMON => GetConnection(RedisConst.DB_TYPE_COMMON);
        public static RedisProxyComponent USER => GetConnection(RedisConst.DB_TYPE_USER);
        public static RedisProxyComponent LOGIN => GetConnection(RedisConst.DB_TYPE_LOGIN);
        public static RedisProxyComponent GLOBAL => GetConnection(RedisConst.DB_TYPE_GLOBAL);
        public static RedisProxyComponent ACCOUNT => GetConnection(RedisConst.DB_TYPE_ACCOUNT);
        public static RedisProxyComponent REGION => GetConnection(RedisConst.DB_TYPE_REGION);
        public static RedisProxyComponent DIST => GetConnection(RedisConst.DB_TYPE_DIST);
        public static RedisProxyComponent CROSS => GetConnection(RedisConst.DB_TYPE_CROSS);

        /// <summary>
        /// Connects the role (or joins the connection of an equal config) and registers the scripts
        /// of the loaded assemblies.
        /// </summary>
        public static void Register(string type, RedisConfig config)
        {
            s_Connections[type] = GetConnection(config);

            foreach (Type scriptType in Game.EventSystem.GetTypes(typeof (RedisLuaAttribute)))
            {
                ARedisLua script = (ARedisLua) Activator.CreateInstance(scriptType);
                s_Scripts[script.Name] = script;
            }
        }

        /// <summary>
        /// The connection of the config (another server's redis), made on first use.
        /// </summary>
        public static RedisProxyComponent GetConnection(RedisConfig config)
        {
            if (!s_Proxies.TryGetValue(config, out RedisProxyComponent proxy))
            {
                proxy = ComponentFactory.Create<RedisProxyComponent, RedisConfig>(config);
                s_Proxies.Add(config, proxy);
            }
            return proxy;
        }

        public static RedisProxyComponent GetConnection(string type)
        {
            if (!s_Connections.TryGetValue(type, out RedisProxyComponent proxy))
            {
                throw new KeyNotFoundException($"redis {type} is not registered");
            }
            return proxy;
        }

        public static string GetScript(string name)
        {
            if (!s_Scripts.TryGetValue(name, out ARedisLua script))
            {
                throw new KeyNotFoundException($"redis lua {name} is not registered");
            }
            return script.Script;
        }

        /// <summary>
        /// A role's name in the global name registry (the guid2name hash of the Global redis), null for none.
        /// </summary>
        public static ETTask<string> GetNameByGuid(string guid)
        {
            return GLOBAL.GetHashAsync("guid2name", guid);
        }

        /// <summary>
        /// The role holding a name in the global name registry (name2guid), null for none.
        /// </summary>
        public static ETTask<string> GetGuidByName(string name)
        {
            return GLOBAL.GetHashAsync("name2guid", name);
        }

        /// <summary>
        /// The dists an account has logged in to (dist id: time), from the Dist redis.
        /// </summary>
        public static ETTask<DData> GetHistory(string account)
        {
            return DIST.LoadDDataAsync(App.LOGIN_HISTORY(account));
        }

        /// <summary>
        /// Every dist's state (dist id: its data), from the Dist redis.
        /// </summary>
        public static ETTask<DData> GetDists()
        {
            return DIST.LoadDDataAsync(App.LOGIN_DIST());
        }

        /// <summary>
        /// The state of each dist asked, null for a dist never saved.
        /// </summary>
        public static async ETTask<Dictionary<string, DData>> GetDists(string[] distIds)
        {
            List<string> texts = await DIST.GetMultiHashAsync(App.LOGIN_DIST(), distIds);
            Dictionary<string, DData> dists = new Dictionary<string, DData>(distIds.Length);
            for (int i = 0; i < distIds.Length; ++i)
            {
                dists[distIds[i]] = Deserialize<DData>(texts[i]);
            }
            return dists;
        }

        public static ETTask SaveDists(DData dists)
        {
            return DIST.SaveDDataAsync(App.LOGIN_DIST(), dists);
        }

        /// <summary>
        /// The text form of a stored value: JSON, so Deserialize gives back a number, string or DData.
        /// </summary>
        public static string Serialize(object value)
        {
            return Serializer.JsonText.Serialize(value);
        }

        public static T Deserialize<T>(string text)
        {
            return string.IsNullOrEmpty(text) ? default : (T) DData.Convert(Serializer.JsonText.Deserialize(text), typeof (T), default(T));
        }

        public static void Cleanup()
        {
            foreach (RedisProxyComponent proxy in s_Proxies.Values)
            {
                proxy.Dispose();
            }
            s_Proxies.Clear();
            s_Connections.Clear();
        }
    }
}
