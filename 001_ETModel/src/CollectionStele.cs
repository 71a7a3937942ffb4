namespace ETModel
{
    /// <summary>
    /// 收藏石碑: the role's stele maps (the highest open map, when a reset is allowed again, whether
    /// artifacts at max star are decomposed) and its active nodes, one flag per node key
    /// (map * 10000 + x * 100 + y, see CollectionSteleExtension).
    /// </summary>
    public class CollectionStele : IRoleObject
    {
        /// <summary>
        /// The active nodes; also read from the exported data (BattleTeamData). The key is guessed.
        /// </summary>
        public static readonly BitFlagValue s_NodeFlag = new BitFlagValue("0a", 1);

        public override string DataKey => RedisConst.KEY_USER_COLLECTIONSTELE;

        public CollectionStele(DDomain domain, DData db) : base(domain, db, true, true) { }

        /// <summary>
        /// The highest open map; map 1 is open from the start (BattleTeamData reads p1 with 1 as default).
        /// </summary>
        public int MaxMap
        {
            get { return GetInt("p1", 1); }
            set { SetInt("p1", value); }
        }

        /// <summary>
        /// When a map may be reset again (seconds).
        /// </summary>
        public int RestTimes
        {
            get { return GetInt("p2", 0); }
            set { SetInt("p2", value); }
        }

        public bool AutoDecompose
        {
            get { return GetBoolean("p3", false); }
            set { SetBoolean("p3", value); }
        }

        public bool IsNodeActive(int key)
        {
            return s_NodeFlag.Check(this, key);
        }

        public void SetNode(int key, bool active)
        {
            s_NodeFlag.Set(this, key, active);
        }
    }
}
