using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json.Linq;

namespace ETModel
{
    /// <summary>
    /// One server of the cluster, read from its entry in the settings file: its ids, role and
    /// addresses, the redis it uses, and the servers of the other roles it talks to (bound once
    /// every config is read). A config of a role returns itself for that role.
    /// </summary>
    public abstract class AServerConfig
    {
        /// <summary>
        /// The number of the server within its role; AppId % 1000000 when the entry names none.
        /// </summary>
        public int Id { get; protected set; }

        public int AppId { get; protected set; }

        public string AppIdStr => this.AppId.ToString();

        public AppType AppType { get; protected set; }

        public string Name { get; protected set; }

        public string InnerAddress { get; protected set; }

        public IPEndPoint InnerIPPort { get; protected set; }

        public string OuterAddress { get; protected set; }

        public IPEndPoint OuterIPPort { get; protected set; }

        /// <summary>
        /// The base URL of this server's HTTP server (HttpComponent), "http://host:port".
        /// </summary>
        public string HttpAddress { get; protected set; }

        /// <summary>
        /// The redis this server uses, by its role name (Dist, Region, ...).
        /// </summary>
        public readonly Dictionary<string, RedisConfig> Redis = new Dictionary<string, RedisConfig>();

        /// <summary>
        /// The settings entry of this server.
        /// </summary>
        public JObject Entry { get; private set; }

        /// <summary>
        /// The same entry as DData.
        /// </summary>
        public DData DB { get; private set; }

        public virtual bool IsMaster => false;

        public virtual CrossServerConfig CrossServer { get; protected set; }

        public virtual MongoServerConfig MongoServer { get; protected set; }

        public virtual RegionServerConfig RegionServer { get; protected set; }

        public virtual ProxyServerConfig ProxyServer { get; protected set; }

        public virtual DistServerConfig DistServer { get; protected set; }

        public virtual BattleServerConfig BattleServer { get; protected set; }

        public virtual ManagerServerConfig ManagerServer { get; protected set; }

        public virtual LoginServerConfig LoginServer { get; protected set; }

        public virtual ChargeServerConfig ChargeServer { get; protected set; }

        public virtual AccountServerConfig AccountServer { get; protected set; }

        public virtual CenterServerConfig CenterServer { get; protected set; }

        public void Initialize(JObject entry)
        {
            this.Entry = entry;
            this.DB = DData.RestoreJson(entry.ToString());
            this.AppType = System.Enum.Parse<AppType>((string) entry["AppType"]);
            this.AppId = (int) entry["AppId"];
            this.Id = (int?) entry["Id"] ?? this.AppId % 1000000;
            this.Name = (string) entry["Name"] ?? $"{this.AppType}{this.Id}";
            this.InnerAddress = (string) entry["InnerAddress"];
            this.InnerIPPort = this.InnerAddress == null ? null : IPEndPoint.Parse(this.InnerAddress);
            this.OuterAddress = (string) entry["OuterAddress"];
            this.OuterIPPort = this.OuterAddress == null ? null : IPEndPoint.Parse(this.OuterAddress);
            this.HttpAddress = (string) entry["HttpAddress"];
            foreach (RedisConfig redis in ServerConfigComponent.Instance.GetRedisOf(this.AppId))
            {
                this.Redis[redis.Type] = redis;
            }

            this.OnInitialized();
        }

        protected virtual void OnInitialized()
        {
        }

        /// <summary>
        /// Finds the servers of the other roles; a role this server has itself is left to the
        /// override that returns this.
        /// </summary>
        public virtual void Bind()
        {
            this.CrossServer = this.GetCategory<CrossServerConfigCategory>().Find(this);
            this.MongoServer = this.GetCategory<MongoServerConfigCategory>().Default;
            this.RegionServer = this.GetCategory<RegionServerConfigCategory>().Default;
            this.ProxyServer = this.GetCategory<ProxyServerConfigCategory>().Default;
            this.DistServer = this.GetCategory<DistServerConfigCategory>().Select(this.Id);
            this.BattleServer = this.GetCategory<BattleServerConfigCategory>().Select(this.Id);
            this.ManagerServer = this.GetCategory<ManagerServerConfigCategory>().Default;
            this.LoginServer = this.GetCategory<LoginServerConfigCategory>().Find(this);
            this.ChargeServer = this.GetCategory<ChargeServerConfigCategory>().Select(this.Id);
            this.AccountServer = this.GetCategory<AccountServerConfigCategory>().Default;
            this.CenterServer = this.GetCategory<CenterServerConfigCategory>().Default;
        }

        public virtual void Validate()
        {
        }

        protected T GetCategory<T>() where T : class
        {
            return ServerConfigComponent.Instance.GetCategory<T>();
        }

        public override string ToString() => $"{this.AppType}({this.AppId})";
    }
}
