using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// The cross servers; each serves the game servers of the dists its entry lists (all of
    /// them when it lists none).
    /// </summary>
    public class CrossServerConfigCategory : AServerConfigCategory<CrossServerConfig>
    {
        public static CrossServerConfigCategory Instance;

        public override AppType AppType => AppType.Cross;

        public override void Initialize()
        {
            base.Initialize();
            Instance = this;
        }

        /// <summary>
        /// The cross server of the game server's dist; for any other server the first one.
        /// </summary>
        public CrossServerConfig Find(AServerConfig config)
        {
            if (config is GameServerConfig game)
            {
                return this.m_Values.FirstOrDefault(cross => cross.Serves(game.DistId));
            }

            return this.Default;
        }
    }

    public class CrossServerConfig : AServerConfig
    {
        /// <summary>
        /// The game servers it serves, by dist.
        /// </summary>
        public readonly Dictionary<int, GameServerConfig> Servers = new Dictionary<int, GameServerConfig>();

        public int Count => this.Servers.Count;

        private int[] dists;

        public override CrossServerConfig CrossServer => this;

        protected override void OnInitialized()
        {
            this.dists = this.Entry["Dists"]?.ToObject<int[]>();
        }

        public bool Serves(int distId)
        {
            return this.dists == null || this.dists.Contains(distId);
        }

        public override void Bind()
        {
            base.Bind();
            foreach (GameServerConfig game in GameServerConfigCategory.Instance.Values)
            {
                if (this.Serves(game.DistId))
                {
                    this.Servers.Add(game.DistId, game);
                }
            }
        }

        public GameServerConfig GetDist(int distId)
        {
            this.Servers.TryGetValue(distId, out GameServerConfig config);
            return config;
        }
    }
}
