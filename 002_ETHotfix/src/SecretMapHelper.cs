/*
 * Loads every secret map level at startup and keeps three lookups per level key: the parsed
 * SecretMapLvInfo, a square A* grid built from its nodes, and node lists grouped by config id.
 * Awake probes config text paths by chapter and map number for chapter offsets 0 and 1000, and
 * fills all three tables for each level it finds. It then installs GetMapInfo as
 * SecretMapInfoExtension.GetLvInfo. The getters return null for unknown levels, and OnDisposed
 * releases the grids.
 */
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{

    [ObjectSystem]
    public class SecretMapHelperAwakeSystem : AwakeSystem<SecretMapHelper>
    {
        public override void Awake(SecretMapHelper self)
        {
            self.Awake();
        }
    }


    public class SecretMapHelper : Component
    {
        public static SecretMapHelper Instance;

        // key:chapter + id map:config
        private Dictionary<int, SecretMapLvInfo> m_MapInfos;
        /// <summary>
        /// Path grids keyed like m_MapInfos. They are owned here and disposed in OnDisposed.
        /// </summary>
        private Dictionary<int, AStarPathComponent> m_Paths;
        /// <summary>
        /// For each level key, maps a config id to the node ids that carry it, directly or through
        /// a NextId chain.
        /// </summary>
        private Dictionary<int, Dictionary<int, List<int>>> m_Groups;
        private List<Vector2Int> m_NearList;
        public void Awake()
        {
            Instance = this;

            m_MapInfos = new Dictionary<int, SecretMapLvInfo>();
            m_Paths = new Dictionary<int, AStarPathComponent>();
            m_Groups = new Dictionary<int, Dictionary<int, List<int>>>();
            m_NearList = new List<Vector2Int> {new Vector2Int(0, 1), new Vector2Int(0, -1), new Vector2Int(1, 1), new Vector2Int(1, 0), new Vector2Int(-1, 0), new Vector2Int(-1, 1)};
            // Chapter offsets: chapters are probed as 1, 2, … and then as 1001, 1002, ….
            var list = new List<int> {0, 1000};
            //处理默认关卡和绿钻关卡
            for (int n = 0; n < list.Count; n++)
            {
                // Chapters 1 to 20 of each offset are always probed. After chapter 20, the loop
                // stops at the first chapter with no maps at all.
                for (int i = 1; ; i++)
                {
                    var isActivity = false;
                    // Maps 1 to 20 are always probed, so gaps in that range are tolerated. Past
                    // 20, the loop stops at the first missing map. For example, if maps 1 to 3 and
                    // 25 exist, map 25 is never loaded.
                    for (int j = 1; ; j++)
                    {
                        var key = SecretMapLvInfo.GetKey(i + list[n], j);
                        string path = $"SecretMap/{key}";
                        if (!ConfigHelper.ExistText(path))
                        {
                            if (j <= 20)
                            {
                                continue;
                            }
                            break;
                        }
                        isActivity = true;
                        var data = JsonHelper.FromJson<SecretMapLvInfo>(ConfigHelper.GetText(path));

                        m_MapInfos[key] = data;
                        // The group table is created before the nodes are read, because
                        // RecordGroup indexes m_Groups[key] directly.
                        m_Groups[key] = new Dictionary<int, List<int>>();
                        var component = new AStarPathComponent();
                        component.InitMap(AStarType.Square);
                        foreach (var node in data.Nodes.Values)
                        {
                            var pos = node.Coordinate();
                            var t = (SecretMapNodeType)node.Type;
                        
                            switch (t)
                            {
                                // Only obstacle nodes block the path. Every other node type
                                // becomes a normal walkable cell.
                                case SecretMapNodeType.Obstacle:
                                    component.AddMapNode(pos, AStarNodeType.Obstacle);
                                    break;
                                default:
                                    component.AddMapNode(pos, AStarNodeType.Normal);
                                    break;
                            }

                            if (node.Config > 0)
                            {
                                RecordGroup(key, node.Node(), node.Config);
                            }
                        }
                        m_Paths[key] = component;
                    }

                    if (!isActivity && i > 20)
                    {
                        break;
                    }
                }
            }


            SecretMapInfoExtension.GetLvInfo = GetMapInfo;
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();

            // Once these fields are null, GetMapInfo and GetPathComponent return null.
            m_MapInfos = null;

            if (m_Paths != null)
            {
                foreach (var path in m_Paths.Values)
                {
                    path.Dispose();
                }
                m_Paths = null;
            }
        }

        /// <summary>
        /// The first call records a node only if its config is a group config. Calls that follow
        /// the chain pass isFirst as false, so each config reached through NextId records the node.
        /// For example, node 7 with group config 100, whose NextId is 101, is added under both 100
        /// and 101. The chain stops at a missing config or a NextId of 0.
        /// </summary>
        private void RecordGroup(int key, int node, int configId, bool isFirst = true)
        {
            var config = SecretMapConfigCategory.Instance.Get(configId);
            if (config != null && (!isFirst || config.IsGroup))
            {
                if (!m_Groups[key].ContainsKey(configId))
                {
                    m_Groups[key][configId] = new List<int>();
                }
                m_Groups[key][configId].Add(node);


                if (config.NextId > 0)
                {
                    RecordGroup(key, node, config.NextId, false);
                }
            }
        }

        /// <summary>
        /// Used through SecretMapInfoExtension.GetLvInfo as well as directly. It returns null for
        /// an unknown chapter and map, or after disposal.
        /// </summary>
        public SecretMapLvInfo GetMapInfo(int chapter, int map)
        {
            var key = SecretMapLvInfo.GetKey(chapter, map);
            if (m_MapInfos != null && m_MapInfos.ContainsKey(key))
            {
                return m_MapInfos[key];
            }
            return null;
        }

        public AStarPathComponent GetPathComponent(int chapter, int map)
        {
            var key = SecretMapLvInfo.GetKey(chapter, map);
            if (m_Paths != null && m_Paths.ContainsKey(key))
            {
                // The grid is shared by every caller, so the enable function is reset to null each
                // time it is handed out; a setting left by an earlier caller does not carry over.
                m_Paths[key].SetEnableFunc(null);
                return m_Paths[key];
            }
            return null;
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by the caller alter the shared group
        /// data.
        /// </summary>
        public List<int> GetGroup(int chapter, int map, int config)
        {
            var key = SecretMapLvInfo.GetKey(chapter, map);
            if (m_Groups != null && m_Groups.ContainsKey(key) && m_Groups[key].ContainsKey(config))
            {
                return m_Groups[key][config];
            }
            return null;
        }
    }
}
