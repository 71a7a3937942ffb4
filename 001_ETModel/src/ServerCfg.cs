namespace ETModel
{
    /// <summary>
    /// A server as the manager sees it: its config and the state it answered the last ping with
    /// (CRASH until it answers).
    /// </summary>
    public class ServerCfg
    {
        /// <summary>
        /// The key of the server in the manager: its AppId as text.
        /// </summary>
        public string Index { get; private set; }

        public int AppId { get; private set; }

        public AppType AppType { get; private set; }

        public string Name { get; private set; }

        public int State { get; private set; } = ServerState.CRASH;

        /// <summary>
        /// A dist (DistCfg) for a game server, else a plain server.
        /// </summary>
        public static ServerCfg Create(AServerConfig config)
        {
            ServerCfg server = config is GameServerConfig ? new DistCfg() : new ServerCfg();
            server.Index = config.AppIdStr;
            server.Refresh(config);
            return server;
        }

        public virtual void Refresh(AServerConfig config)
        {
            this.AppId = config.AppId;
            this.AppType = config.AppType;
            this.Name = config.Name;
        }

        /// <summary>
        /// Takes what the dist's entry in the Dist redis (App.LOGIN_DIST) holds of it.
        /// </summary>
        public virtual void Refresh(DData data)
        {
        }

        public void SetState(int state)
        {
            this.State = state;
        }

        public virtual DData Export()
        {
            return new DData("appId", this.AppId, "appType", this.AppType.ToString(), "name", this.Name, "state", this.State);
        }
    }

    /// <summary>
    /// A game server with its dist, and whether the dist is disabled ("d" of its Dist redis entry,
    /// beside "s" state, "r" registers and "l" limit).
    /// </summary>
    public class DistCfg : ServerCfg
    {
        public int DistId { get; private set; }

        public bool Disable { get; private set; }

        public override void Refresh(AServerConfig config)
        {
            base.Refresh(config);
            this.DistId = ((GameServerConfig) config).DistId;
        }

        public override void Refresh(DData data)
        {
            if (data != null)
            {
                this.Disable = data.QueryBoolean("d");
            }
        }

        public override DData Export()
        {
            DData data = base.Export();
            data.Set("dist", this.DistId);
            data.Set("disable", this.Disable);
            return data;
        }
    }
}
