/*
 * Map grid whose nodes are stored in a dictionary keyed by the decimal string of x*10000+y.
 * GetNode, SetNode and DelNode convert a coordinate with Vec2Int before using the dictionary.
 * Nodes is only created in Init.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ETHotfix
{
    [System.Serializable]
    public class OriginAltarMapInfo
    {
        public int Map;
        public int Width;     // 地图宽度
        public int Height;    // 地图高度

        public int MinX;      // x坐标偏移量
        public int MinY;      // y坐标偏移量
        // key=node value=节点数据
        public Dictionary<string, OriginAltarMapNodeInfo> Nodes;

        public void Init()
        {
            Nodes = new Dictionary<string, OriginAltarMapNodeInfo>();
        }

        /// <summary>
        /// Exact inverse of Vec2Int when x is at least 0 and y is in 0 to 9999; for example, 30012
        /// gives (3, 12).
        /// </summary>
        public static Vector2Int Int2Vec(int value)
        {
            int yRange = 10000;
            //向下取整
            return new Vector2Int(value / yRange, value % yRange);
        }
        public static int Vec2Int(Vector2Int coordinate)
        {
            int yRange = 10000;
            return coordinate.x * yRange + coordinate.y;
        }

        /// <summary>
        /// Returns null when no node is stored at the coordinate.
        /// </summary>
        public OriginAltarMapNodeInfo GetNode(Vector2Int coordinate)
        {
            string _key = Vec2Int(coordinate).ToString();
            if (!Nodes.ContainsKey(_key))
            {
                return null;
            }
            return Nodes[_key];
        }

        public void SetNode(Vector2Int coordinate, OriginAltarMapNodeInfo node)
        {
            string _key = Vec2Int(coordinate).ToString();
            // Assigning through the indexer replaces any node already stored under that key.
            Nodes[_key] = node;
        }

        public void DelNode(Vector2Int coordinate)
        {
            string _key = Vec2Int(coordinate).ToString();
            Nodes.Remove(_key);
        }

        // 获取节点的唯一Key
        public static int GetNodeKey(int map, Vector2Int coordinate)
        {
            return map * 10000 + coordinate.x * 100 + coordinate.y;
        }
    }
    /// <summary>
    /// 地图节点数据
    /// </summary>
    [System.Serializable]
    public class OriginAltarMapNodeInfo
    {
        public int X;
        public int Y;
        public int Type;            // 节点类型
        public int Environment;
        public bool IsObstacle;     // 是否是障碍物，true：不可通过, false：可通过
        public Vector2Int Coordinate()
        {
            return new Vector2Int(X, Y);
        }
        /// <summary>
        /// Uses the same packing as the map's dictionary keys, returned as an int rather than a
        /// string.
        /// </summary>
        public int Node()
        {
            return OriginAltarMapInfo.Vec2Int(Coordinate());
        }
    }
}
