using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The game servers (one per dist), by dist and by group.
    /// </summary>
    public class GameServerConfigCategory : AServerConfigCategory<GameServerConfig>
    {
        public static GameServerConfigCategory Instance;

        private readonly Dictionary<int, GameServerConfig> dists = new Dictionary<int, GameServerConfig>();
        private readonly Dictionary<int, List<GameServerConfig>> groups = new Dictionary<int, List<GameServerConfig>>();

        public override AppType AppType => AppType.Game;

        /// <summary>
        /// The game servers by dist.
        /// </summary>
        public IReadOnlyDictionary<int, GameServerConfig> Dists => this.dists;

        public override void Initialize()
        {
            base.Initialize();
            foreach (GameServerConfig value in this.m_Values)
            {
                this.dists.Add(value.DistId, value);
                CollectionHelper.Add(this.groups, value.Group, value);
            }

            Instance = this;
        }

        /// <summary>
        /// The game server of the dist, or null.
        /// </summary>
        public GameServerConfig GetDist(int distId)
        {
            this.dists.TryGetValue(distId, out GameServerConfig config);
            return config;
        }

        /// <summary>
        /// The game servers of the group, or null.
        /// </summary>
        public List<GameServerConfig> GetGroup(int group)
        {
            this.groups.TryGetValue(group, out List<GameServerConfig> list);
            return list;
        }

        /// <summary>
        /// The number of game servers in the group.
        /// </summary>
        public int GetGroupNum(int group)
        {
            return this.GetGroup(group)?.Count ?? 0;
        }
    }

    public class GameServerConfig : AServerConfig
    {
        /// <summary>
        /// The dist (game zone) this server runs; Id when the entry names none.
        /// </summary>
        public int DistId { get; private set; }

        public string DistIdStr => this.DistId.ToString();

        public int Group { get; private set; }

        /// <summary>
        /// The dist's number within its group (the entry's "GroupNo", a guessed key); 0 when none.
        /// </summary>
        public int GroupNo { get; private set; }

        /// <summary>
        /// The time the dist opened (the entry's "OpenTime", a guessed key); 0 when none. The GM
        /// open-day shift sets it (ServerStateComponentSystem.SetOpenTime).
        /// </summary>
        public long OpenTime { get; set; }

        /// <summary>
        /// Whether its dist is in a merge now: its cross server's merge time is set and not yet
        /// reached (as Api.Zone.IsMerging reads it for a version).
        /// </summary>
        public bool IsMerging
        {
            get
            {
                long time = this.CrossServer?.MergedTime ?? 0;
                return time > 0 && DateMgr.Game.Now < time;
            }
        }

        protected override void OnInitialized()
        {
            this.DistId = (int?) this.Entry["DistId"] ?? this.Id;
            this.Group = (int?) this.Entry["Group"] ?? 0;
            this.GroupNo = (int?) this.Entry["GroupNo"] ?? 0;
            this.OpenTime = (long?) this.Entry["OpenTime"] ?? 0;
        }

        /// <summary>
        /// Whether this dist speaks for its zone at the version (a time): it is the main dist of
        /// the cross server serving it then, or no cross server serves it (so what the zone does
        /// once is done by one of its dists).
        /// </summary>
        public bool IsZoneFirst(long version)
        {
            CrossServerConfig cross = this.GetZoneServer(version);
            return cross == null || cross.IsMainDist(this.DistId);
        }

        /// <summary>
        /// The cross servers that serve this dist.
        /// </summary>
        public List<CrossServerConfig> GetZoneServers()
        {
            List<CrossServerConfig> list = new List<CrossServerConfig>();
            foreach (CrossServerConfig cross in CrossServerConfigCategory.Instance.Values)
            {
                if (cross.Serves(this.DistId))
                {
                    list.Add(cross);
                }
            }

            return list;
        }

        /// <summary>
        /// The cross server that served this dist at the version (a time): of those serving it,
        /// the one working at the version that started last; null when none.
        /// </summary>
        public CrossServerConfig GetZoneServer(long version)
        {
            CrossServerConfig result = null;
            foreach (CrossServerConfig cross in this.GetZoneServers())
            {
                if (cross.IsWorking(version) && (result == null || cross.Version > result.Version))
                {
                    result = cross;
                }
            }

            return result;
        }
    }
}
