using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// The cross servers; each serves the game servers of the dists its entry lists (all of
    /// them when it lists none).
    /// </summary>
    public class CrossServerConfigCategory : ADistServerConfigCategory<CrossServerConfig>
    {
        public static CrossServerConfigCategory Instance;

        public override AppType AppType => AppType.Cross;

        public override void Initialize()
        {
            base.Initialize();
            Instance = this;
        }
    }

    public class CrossServerConfig : ADistServerConfig
    {
        /// <summary>
        /// The game servers it serves, by dist.
        /// </summary>
        public readonly Dictionary<int, GameServerConfig> Servers = new Dictionary<int, GameServerConfig>();

        public int Count => this.Servers.Count;

        private int? mainDist;

        /// <summary>
        /// The time from which it serves its dists (the entry's "Version", a guessed key; 0: always).
        /// </summary>
        public long Version { get; private set; }

        /// <summary>
        /// The time its dists were merged (the entry's "MergedTime", a guessed key); 0: never.
        /// </summary>
        public long MergedTime { get; private set; }

        /// <summary>
        /// The main dist of its dists (the entry's "MainDist", a guessed key); the lowest dist it
        /// serves when the entry names none.
        /// </summary>
        public int MainDist => this.mainDist ?? (this.Servers.Count > 0 ? this.Servers.Keys.Min() : 0);

        public GameServerConfig MainDistConfig => this.GetDist(this.MainDist);

        /// <summary>
        /// The dist it serves that opened last (the highest dist of those opened at the same time).
        /// </summary>
        public GameServerConfig LastDistConfig =>
                this.Servers.Values.OrderBy(game => game.OpenTime).ThenBy(game => game.DistId).LastOrDefault();

        public bool IsMainDist(int distId)
        {
            return distId == this.MainDist;
        }

        public override CrossServerConfig CrossServer => this;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            this.mainDist = (int?) this.Entry["MainDist"];
            this.Version = (long?) this.Entry["Version"] ?? 0;
            this.MergedTime = (long?) this.Entry["MergedTime"] ?? 0;
        }

        /// <summary>
        /// Whether it serves at the version (a time).
        /// </summary>
        public bool IsWorking(long version)
        {
            return version >= this.Version;
        }

        /// <summary>
        /// Whether its dists' merge is done (its merge time is set and reached; GameServerConfig's
        /// IsMerging is the time before).
        /// </summary>
        public bool IsMerged => this.MergedTime > 0 && DateMgr.Game.Now >= this.MergedTime;

        /// <summary>
        /// 跨服过滤 of a zone profile sent to its dists after their merge: the key holds a time (a
        /// version), and one from before time (the merge) was the zones' apart, so it stays out of the
        /// profile; the same for a whole and an incremental profile (guessed from ZoneWorldSystem's
        /// calls, as ZoneDailyBossComponentSystem.Filter keeps a boss round from before the merge out).
        /// </summary>
        public void FilterWorldKey(DData profile, long time, string key, bool incremental)
        {
            if (profile != null && profile.ContainsKey(key) && profile.QueryLong(key) < time)
            {
                profile.Remove(key);
            }
        }

        /// <summary>
        /// Whether it began serving after prev and serves at now (times).
        /// </summary>
        public bool BeginOfWorking(long prev, long now)
        {
            return !this.IsWorking(prev) && this.IsWorking(now);
        }

        /// <summary>
        /// Whether it serves at now but the cross server it is merged into (GetMergedTarget) serves
        /// its dists from next on.
        /// </summary>
        public bool EndOfWorking(long now, long next)
        {
            CrossServerConfig target = this.GetMergedTarget();
            return target != null && this.IsWorking(now) && now < target.Version && next >= target.Version;
        }

        /// <summary>
        /// The cross server that takes its main dist over after it (of those serving that dist, the
        /// first to start after it), or null.
        /// </summary>
        public CrossServerConfig GetMergedTarget()
        {
            CrossServerConfig target = null;
            foreach (CrossServerConfig cross in CrossServerConfigCategory.Instance.Values)
            {
                if (cross != this && cross.Serves(this.MainDist) && cross.Version > this.Version
                    && (target == null || cross.Version < target.Version))
                {
                    target = cross;
                }
            }
            return target;
        }

        /// <summary>
        /// Whether the dist is one of those it serves.
        /// </summary>
        public bool IsDistJoin(int distId)
        {
            return this.Servers.ContainsKey(distId);
        }

        /// <summary>
        /// Whether the game server of the app is one of those it serves.
        /// </summary>
        public bool Contains(int appId)
        {
            return this.GetDistById(appId) != null;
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

        /// <summary>
        /// The connection to its Cross redis (shared with an equal config's).
        /// </summary>
        public RedisProxyComponent GetRedisConnection()
        {
            return ETModel.Redis.GetConnection(this.Redis[RedisConst.DB_TYPE_CROSS]);
        }

        public GameServerConfig GetDist(int distId)
        {
            this.Servers.TryGetValue(distId, out GameServerConfig config);
            return config;
        }

        /// <summary>
        /// The game server of the app among those it serves, or null.
        /// </summary>
        public GameServerConfig GetDistById(int appId)
        {
            return this.Servers.Values.FirstOrDefault(game => game.AppId == appId);
        }

        /// <summary>
        /// The dists it serves.
        /// </summary>
        public IEnumerable<int> GetDists()
        {
            return this.Servers.Keys;
        }
    }
}
