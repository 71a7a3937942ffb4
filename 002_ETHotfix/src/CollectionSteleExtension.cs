/*
 * Manages activatable nodes on numbered maps, each node addressed by one int key that packs map, x
 * and y. CheckNodeActive returns a text key naming the first reason a node cannot be activated, or
 * null when it can. TryUnclokMap raises MaxMap by one once enough nodes on the highest unlocked
 * map are active.
 */
using System;
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public static class CollectionSteleExtension
    {
        public static void TryUnclokMap(this CollectionStele self)
        {
            int max = CollectionSteleConfigCategory.Instance.MaxId;
            // MaxMap is the highest unlocked map. Once it reaches the config's MaxId, nothing
            // further unlocks.
            if (self.MaxMap >= max) return;
            int lockedActive = 0;
            CollectionSteleConfig config = CollectionSteleConfigCategory.Instance.Get(self.MaxMap);
            Dictionary<string, CollectionMapNodeInfo>.ValueCollection values = CollectionSteleMapConfigCategory.Instance.GetMapInfo(config.Id).Nodes.Values;
            foreach (var value in values)
            {
                if (self.IsNodeActive(CollageHelper.GetNodeKey(self.MaxMap, value.Coordinate())))
                {
                    lockedActive++;
                }
            }

            // A single call advances MaxMap by at most one map.
            if (lockedActive >= config.UnlockNum)
            {
                ++self.MaxMap;
            }
        }
        public static string CheckNodeActive(this CollectionStele self, int key, bool isTip = false)
        {
            int map = GetMap(key);
            if (self.MaxMap < map) return $"Collection_Stele_Lock";

            int nodeType = CollectionSteleMapConfigCategory.Instance.GetMapNodeType(key);
            if (nodeType <= 0) return $"Collection_Stele_EmptyNode";

            if (self.IsNodeActive(key)) return $"Collection_Stele_NodeActived";
            CollectionSteleNodeConfig nodeConfig = CollectionSteleNodeConfigCategory.Instance.Get(nodeType);
            if (nodeConfig == null) return $"Collection_Stele_EmptyNode";
            // Nodes that are not marked Begin need an already active orthogonal neighbour.
            if (!nodeConfig.Begin && !self.CheckNodeCondition(key)) return $"Collection_Stele_FrontLock";
            if (!((IRoleObject)self).Domain.CheckCost(nodeConfig.CostItem, nodeConfig.CostNum)) return $"NotEnough_Item";
            return null;
        }
        public static string CheckMapReset(this CollectionStele self, int map)
        {
            if (self.MaxMap < map) return $"Data_Error";
            if (self.RestTimes > DateMgr.Game.Now) return $"Collection_Stele_ResetCool";
            return null;
        }
        public static bool CheckNodeCondition(this CollectionStele self, int key)
        {
            // The four neighbour keys come from s_Neighbors, and the method returns true at the
            // first active one.
            foreach (Func<int, int> f in s_Neighbors)
            {
                if (self.IsNodeActive(f.Invoke(key))) return true; 
            }
            return false;
        }
        public static bool CheckNode(this CollectionStele self, int map, Vector2Int coordinate)
        {
            int key = CollageHelper.GetNodeKey(map, coordinate);
            return self.IsNodeActive(key);
        }
        private static readonly Func<int, int>[] s_Neighbors = new Func<int, int>[] { GetTop, GetBottom, GetLeft, GetRight };
        /// <summary>
        /// Keys are built as map*10000 + x*100 + y, so key 30512 decodes to map 3, x 5, y 12. For
        /// this reason x and y must stay below 100.
        /// </summary>
        public static int GetMap(this int key) => key / (100 * 100);
        public static int GetX(this int key) => (key % (100 * 100)) / 100;
        public static int GetY(this int key) => key % 100;
        /// <summary>
        /// Top and bottom change y by one; left and right change x by one, which is 100 in key
        /// units.
        /// </summary>
        public static int GetTop(int key) => key + 1;
        public static int GetBottom(int key) => key - 1;
        public static int GetLeft(int key) => key + 100;
        public static int GetRight(int key) => key - 100;
    }
}
