using System.Collections.Generic;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// One secret map's layout, read from SecretMap/{key}: its nodes keyed by packed coordinates
    /// (x*10000+y) in string form so it can be serialised as a plain dictionary.
    /// </summary>
    [System.Serializable]
    public class SecretMapLvInfo
    {
        public int Chapter;
        public int Map;
        // key=node value=节点数据
        public Dictionary<string, SecretMapNodeInfo> Nodes;

        /// <summary>
        /// The level key chapter*1000+map, as SecretMapNodeEns packs them (guessed for the file
        /// names).
        /// </summary>
        public static int GetKey(int chapter, int map)
        {
            return chapter * 1000 + map;
        }

        /// <summary>
        /// Inverse of Vec2Int for non-negative coordinates with y below 10000, e.g. 30005 gives (3,
        /// 5).
        /// </summary>
        public static Vector2Int Int2Vec(int value)
        {
            int yRange = 10000;
            return new Vector2Int(value / yRange, value % yRange);
        }

        /// <summary>
        /// Packs x and y as x*10000+y, e.g. (3, 5) gives 30005.
        /// </summary>
        public static int Vec2Int(Vector2Int coordinate)
        {
            int yRange = 10000;
            return coordinate.x * yRange + coordinate.y;
        }

        /// <summary>
        /// Returns null when no node is stored at that coordinate.
        /// </summary>
        public SecretMapNodeInfo GetNode(Vector2Int coordinate)
        {
            string _key = Vec2Int(coordinate).ToString();
            if (Nodes == null || !Nodes.ContainsKey(_key))
            {
                return null;
            }
            return Nodes[_key];
        }
    }
}
