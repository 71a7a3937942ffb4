using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ETModel
{
    /// <summary>
    /// The cluster as the settings file describes it: "Servers" lists every server process (its
    /// AppId, app type and addresses), "Redis" the redis each one uses, "Services" the play services
    /// (each a "service" type, its "area" and the "rule" of the dists it serves). A server gets a config in
    /// every role category its app type has; the configs of one AppId are its roles.
    /// </summary>
    public class ServerConfigComponent : SingleComponent<ServerConfigComponent>
    {
        public string File { get; private set; }

        public PlayServiceCategory Services { get; private set; }

        private readonly Dictionary<Type, IServerConfigCategory> categories = new Dictionary<Type, IServerConfigCategory>();
        private readonly Dictionary<int, AServerConfig> servers = new Dictionary<int, AServerConfig>();
        private readonly List<RedisConfig> redis = new List<RedisConfig>();
        private readonly List<(RedisConfig Config, int AppId)> redisAppIds = new List<(RedisConfig Config, int AppId)>();

        public void Load(string file)
        {
            this.File = file;
            JObject settings = JObject.Parse(System.IO.File.ReadAllText(file));
            App.Options.Settings = settings.ToObject<Settings>();
            foreach (JObject entry in settings["Redis"] ?? new JArray())
            {
                RedisConfig config = entry.ToObject<RedisConfig>();
                this.redis.Add(config);
                this.redisAppIds.Add((config, (int) entry["AppId"]));
            }

            // Game first and the plain configs last, so a server of several roles is known by its
            // game config, and one of no role category by its plain config.
            foreach (Type type in typeof (IServerConfigCategory).Assembly.GetTypes()
                             .Where(t => !t.IsAbstract && typeof (IServerConfigCategory).IsAssignableFrom(t))
                             .OrderBy(t => t == typeof (GameServerConfigCategory) ? 0 : t == typeof (ServerConfigCategory) ? 2 : 1))
            {
                this.categories.Add(type, (IServerConfigCategory) Activator.CreateInstance(type));
            }

            foreach (JObject entry in settings["Servers"])
            {
                AppType appType = Enum.Parse<AppType>((string) entry["AppType"]);
                foreach (IServerConfigCategory category in this.categories.Values)
                {
                    if (!appType.Is(category.AppType))
                    {
                        continue;
                    }

                    AServerConfig config = category.Add(entry);
                    this.servers.TryAdd(config.AppId, config);
                }
            }

            foreach (IServerConfigCategory category in this.categories.Values)
            {
                category.Initialize();
            }

            foreach (AServerConfig config in this.categories.Values.SelectMany(c => c.Configs))
            {
                config.Bind();
            }

            foreach (AServerConfig config in this.categories.Values.SelectMany(c => c.Configs))
            {
                config.Validate();
            }

            if (App.Options.AppType == AppType.None) App.Options.AppType = this.Get(App.AppId).AppType;
            this.Services = new PlayServiceCategory(settings["Services"]?.Select(entry => new DData(entry.ToString())).ToArray());
        }

        /// <summary>
        /// Reads the settings file again: its servers, redis, services and switches replace the
        /// ones read before.
        /// </summary>
        public void Reload()
        {
            this.categories.Clear();
            this.servers.Clear();
            this.redis.Clear();
            this.redisAppIds.Clear();
            this.Load(this.File);
        }

        public T GetCategory<T>() where T : class
        {
            this.categories.TryGetValue(typeof (T), out IServerConfigCategory category);
            return category as T;
        }

        /// <summary>
        /// The config of the server, by its first role (its game config when it has one).
        /// </summary>
        public AServerConfig Get(int appId)
        {
            this.servers.TryGetValue(appId, out AServerConfig config);
            return config;
        }

        /// <summary>
        /// The server's config of the given role, or null.
        /// </summary>
        public T Get<T>(int appId) where T : AServerConfig
        {
            return this.categories.Values.SelectMany(c => c.Configs).OfType<T>().FirstOrDefault(c => c.AppId == appId);
        }

        /// <summary>
        /// The servers that have the role, one config each.
        /// </summary>
        public IEnumerable<AServerConfig> GetServers(AppType appType)
        {
            return this.servers.Values.Where(c => c.AppType.Is(appType));
        }

        public IEnumerable<RedisConfig> GetRedisOf(int appId)
        {
            return this.redisAppIds.Where(r => r.AppId == appId).Select(r => r.Config);
        }

        /// <summary>
        /// The server's first redis, or null.
        /// </summary>
        public RedisConfig GetRedis(int appId)
        {
            return this.GetRedisOf(appId).FirstOrDefault();
        }
    }
}
