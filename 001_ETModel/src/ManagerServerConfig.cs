using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// The manager servers.
    /// </summary>
    public class ManagerServerConfigCategory : AServerConfigCategory<ManagerServerConfig>
    {
        public override AppType AppType => AppType.Manager;
    }

    /// <summary>
    /// A manager server and the servers it manages: every server of the settings, by AppId.
    /// </summary>
    public class ManagerServerConfig : AServerConfig
    {
        public readonly Dictionary<int, AServerConfig> Servers = new Dictionary<int, AServerConfig>();

        public override ManagerServerConfig ManagerServer => this;

        public override void Bind()
        {
            base.Bind();
            foreach (AServerConfig server in ServerConfigComponent.Instance.GetServers(AppType.AllServer))
            {
                this.Servers[server.AppId] = server;
            }
        }

        public AServerConfig Get(int appId)
        {
            this.Servers.TryGetValue(appId, out AServerConfig config);
            return config;
        }

        /// <summary>
        /// The servers that have the role.
        /// </summary>
        public List<AServerConfig> GetServers(AppType appType)
        {
            return this.Servers.Values.Where(c => c.AppType.Is(appType)).ToList();
        }

        /// <summary>
        /// Every server, this manager only when includeSelf.
        /// </summary>
        public List<AServerConfig> GetAll(bool includeSelf)
        {
            return this.Servers.Values.Where(c => includeSelf || c.AppId != this.AppId).ToList();
        }

        /// <summary>
        /// The game server of the dist, or null.
        /// </summary>
        public GameServerConfig GetDist(int distId)
        {
            return GameServerConfigCategory.Instance.GetDist(distId);
        }

        public List<GameServerConfig> GetAllDists()
        {
            return GameServerConfigCategory.Instance.Values.ToList();
        }
    }
}
