/*
 * Level grid whose nodes are stored in a dictionary keyed by the decimal string of x*10000+y.
 * Lookups by coordinate convert through Vec2Int, while lookups by index or sub-index scan every
 * node. Init must create Nodes before any read or write.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ETHotfix
{
    public class YummyMapInfo
    {
        public int Level;
        public int MaxIndex;
        public int Width;     // 地图宽度
        public int Height;    // 地图高度

        public int MinX;      // x坐标偏移量
        public int MinY;      // y坐标偏移量
        // key=node value=节点数据
        public Dictionary<string, YummyNodeInfo> Nodes;

        public void Init()
        {
            Nodes = new Dictionary<string, YummyNodeInfo>();
        }

        /// <summary>
        /// Level base key in steps of 1000; for example, level 4 gives 4000.
        /// </summary>
        public static int GetKey(int level)
        {
            return level * 1000;
        }

        /// <summary>
        /// Exact inverse of Vec2Int when x is at least 0 and y is in 0 to 9999; for example, 40007
        /// gives (4, 7).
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

        public YummyNodeInfo GetNode(Vector2Int coordinate)
        {
            string _key = Vec2Int(coordinate).ToString();
            if (!Nodes.ContainsKey(_key))
            {
                return null;
            }
            return Nodes[_key];
        }
        /// <summary>
        /// Linear scan that returns the first node whose Index matches, or null. If two nodes share
        /// an index, the result depends on the dictionary's enumeration order.
        /// </summary>
        public YummyNodeInfo GetNode(int index)
        {
            foreach (var item in Nodes)
            {
                if (item.Value.Index == index)
                {
                    return item.Value;
                }
            }
            return null;
        }
        /// <summary>
        /// Same scan as above, but matching SubIndex.
        /// </summary>
        public YummyNodeInfo GetSubNode(int index)
        {
            foreach (var item in Nodes)
            {
                if (item.Value.SubIndex == index)
                {
                    return item.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces any node already stored at the coordinate.
        /// </summary>
        public void SetNode(Vector2Int coordinate, YummyNodeInfo node)
        {
            string _key = Vec2Int(coordinate).ToString();
            Nodes[_key] = node;
        }

        /// <summary>
        /// Removing a coordinate that holds no node does nothing.
        /// </summary>
        public void DelNode(Vector2Int coordinate)
        {
            string _key = Vec2Int(coordinate).ToString();
            Nodes.Remove(_key);
        }
    }
}
