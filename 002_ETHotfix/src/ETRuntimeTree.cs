using ETModel;
using NPBehave;

namespace ETHotfix
{
    /// <summary>
    /// A behaviour tree running for one skill release of a unit: made from the tree's data
    /// (BehaviourComponent.CreateRuntimeTree), it holds what its nodes read: the unit, its battle,
    /// the skill's config, the release and the tree's own values (DData), and the buff ids it hands
    /// out (MainID*100+1 on, child buffs MainID*100+51 on).
    /// </summary>
    public class ETRuntimeTree
    {
        private static long s_Id;

        private readonly Blackboard m_Blackboard = new Blackboard();
        /// <summary> the running nodes, from StartRoot until the tree ends </summary>
        private NPBehave.Root m_Root;

        public long Id { get; }
        /// <summary> the behaviour id the tree was made from </summary>
        public string NodeId { get; }
        public NPBehaveData Data { get; private set; }
        public Clock Clock { get; private set; }
        /// <summary> the tree's own values </summary>
        public DData DData { get; private set; }
        /// <summary> the tree this one runs under (itself for a skill's tree) </summary>
        public ETRuntimeTree Root { get; private set; }
        public SubUnit SubUnit { get; private set; }
        public BaseBattleField BattleField { get; private set; }
        public UnitSkillConfig SkillConfig { get; private set; }
        public long ReleaseId { get; private set; }
        public bool IsDisposed { get; private set; }
        /// <summary> the last buff id handed out and the last child buff id (0: none yet) </summary>
        public long UniquId { get; private set; }
        public long ChildUniquId { get; private set; }

        public BattleType BattleType => BattleField?.BattleType ?? BattleType.None;
        /// <summary> the owner's unit id, as a key </summary>
        public string OwnerUnitId => SubUnit?.UnitId.ToString();
        /// <summary> the data of the release the tree runs for, or of its main release </summary>
        public DData MainData => GetReleaseData(true);
        /// <summary> the tree is gone or its release is over </summary>
        public bool UnAvailable => IsDisposed || BattleField == null || BattleField.UnAvailableSkill(ReleaseId);

        public ETRuntimeTree(string nodeId, NPBehaveData data, Clock clock)
        {
            Id = ++s_Id;
            NodeId = nodeId;
            Data = data;
            Clock = clock;
            DData = new DData();
            Root = this;
        }

        /// <summary>
        /// A tree of the behaviour for the unit's release, kept in its battle's trees; null when the
        /// behaviour has no data.
        /// </summary>
        public static ETRuntimeTree CreateSkill(SubUnit unit, string behaviourId, long releaseId)
        {
            BaseBattleField battleField = unit?.BattleField;
            if (battleField == null)
                return null;
            ETRuntimeTree tree = BehaviourComponent.Instance.CreateRuntimeTree(behaviourId, battleField.Clock);
            if (tree == null)
                return null;
            tree.SubUnit = unit;
            tree.BattleField = battleField;
            tree.ReleaseId = releaseId;
            battleField.RuntimeTrees.Refresh();
            battleField.RuntimeTrees.Add(tree);
            return tree;
        }

        public void Init(UnitSkillConfig config)
        {
            SkillConfig = config;
            UniquId = 0;
            ChildUniquId = 0;
        }

        public Blackboard GetBlackboard() => m_Blackboard;

        /// <summary>
        /// Starts the tree from its root: the nodes of its data (NPBehaveData.root) run on the
        /// battle's clock, and the tree ends (RequestStop) when they have; a tree without nodes ends
        /// at once.
        /// </summary>
        public void StartRoot()
        {
            if (IsDisposed)
                return;
            NPBehave.Node node = (Data?.root as ANPNodeDataBase)?.CreateNode(this);
            if (node == null)
            {
                RequestStop();
                return;
            }
            m_Root = new NPBehave.Root(m_Blackboard, Clock, node, success => RequestStop());
            m_Root.Start();
        }

        /// <summary>
        /// Ends the tree: nodes still running are stopped, and the release waiting on it (its
        /// ReleaseTask) goes on, once.
        /// </summary>
        public void RequestStop()
        {
            NPBehave.Root root = m_Root;
            m_Root = null;
            root?.Stop();
            if (IsDisposed || DData == null)
                return;
            ETTask task = DData.Query<ETTask>("ReleaseTask");
            if (task == null)
                return;
            DData.Remove("ReleaseTask");
            task.SetResult();
        }

        /// <summary>
        /// The data of the release (isMain: of its main release, MainIID, when it has one).
        /// </summary>
        public DData GetReleaseData(bool isMain)
        {
            DData data = BattleField?.SkillRelease?.Get(ReleaseId);
            if (data == null || !isMain)
                return data;
            long mainId = data.QueryLong(SkillReleaseField.MainIID);
            return mainId > 0 && mainId != ReleaseId ? BattleField.SkillRelease.Get(mainId) ?? data : data;
        }

        /// <summary> the number of targets the tree has chosen (CacheTargets) </summary>
        public int GetTargetsNum()
        {
            return DData.Query<LongArray>(TreeDataConstant.CacheTargets)?.Count ?? 0;
        }

        public Fix64 QueryFix64(string key) => DData.QueryFix64(key);

        public void SetPosition(Fix3 position) => DData.Set(TreeDataConstant.Position, position);

        /// <summary>
        /// The next buff id of the tree's skill: MainID*100+1, +2, ... (child buffs from +51).
        /// </summary>
        public long GetUniqueId(bool isChild)
        {
            long start = (long)(SkillConfig?.MainID ?? 0) * 100;
            if (isChild)
            {
                ChildUniquId = ChildUniquId > 0 ? ChildUniquId + 1 : start + 51;
                return ChildUniquId;
            }
            UniquId = UniquId > 0 ? UniquId + 1 : start + 1;
            return UniquId;
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            NPBehave.Root root = m_Root;
            m_Root = null;
            root?.Stop();
            ArrayX<ETRuntimeTree> trees = BattleField?.RuntimeTrees;
            if (trees != null)
            {
                // The slot is emptied, not removed: the battle may be disposing its trees in a loop.
                int index = trees.IndexOf(this);
                if (index >= 0)
                    trees[index] = null;
            }
            DData = null;
            Data = null;
            SubUnit = null;
            BattleField = null;
            SkillConfig = null;
            Root = null;
        }
    }
}
