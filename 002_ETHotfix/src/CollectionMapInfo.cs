using System.Collections.Generic;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// A collection stele map: its nodes keyed by packed coordinate (x*10000+y) in string form,
    /// as OriginAltarMapInfo keeps them.
    /// </summary>
    [System.Serializable]
    public class CollectionMapInfo
    {
        public int Map;
        // key=node value=节点数据
        public Dictionary<string, CollectionMapNodeInfo> Nodes;

        public void Init()
        {
            Nodes = new Dictionary<string, CollectionMapNodeInfo>();
        }

        public CollectionMapNodeInfo GetNode(Vector2Int coordinate)
        {
            Nodes.TryGetValue((coordinate.x * 10000 + coordinate.y).ToString(), out var node);
            return node;
        }

        public void SetNode(Vector2Int coordinate, CollectionMapNodeInfo node)
        {
            Nodes[(coordinate.x * 10000 + coordinate.y).ToString()] = node;
        }
    }

    /// <summary>
    /// 神碑地图节点数据
    /// </summary>
    [System.Serializable]
    public class CollectionMapNodeInfo
    {
        public int X;
        public int Y;
        public int Type;            // 节点类型（CollectionSteleNodeConfig的Id）

        public Vector2Int Coordinate()
        {
            return new Vector2Int(X, Y);
        }
    }
}
