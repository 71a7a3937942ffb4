using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 起源圣坛: its maps' nodes, activated for the picture score as the collection stele's are for their
    /// items (CollectionSteleExtension): a node key is map * 10000 + x * 100 + y.
    /// </summary>
    public static class OriginAltarInfoExtension
    {
        private static readonly int[] s_Neighbors = { 1, -1, 100, -100 };

        /// <summary>
        /// Returns null when the node may be activated, otherwise a localization key naming the first failing
        /// check: an open map, a node there, not yet active, next to an active node unless it is a start, and
        /// the picture score of its CostNum.
        /// </summary>
        public static string CheckNodeActive(this OriginAltarInfo self, int key)
        {
            if (self.MaxMap < key / 10000) return "OriginAltar_Lock";
            int nodeType = OriginAltarMapConfigCategory.Instance.GetMapNodeType(key);
            OriginAltarNodeConfig nodeConfig = nodeType > 0 ? OriginAltarNodeConfigCategory.Instance.Get(nodeType) : null;
            if (nodeConfig == null) return "OriginAltar_EmptyNode";
            if (self.IsNodeActive(key)) return "OriginAltar_NodeActived";
            if (!nodeConfig.Begin && !self.CheckNodeCondition(key)) return "OriginAltar_FrontLock";
            if (!self.Domain.CheckCost(QueueItemType.PictureScore, nodeConfig.CostNum)) return "NotEnough_Item";
            return null;
        }

        public static bool CheckNodeCondition(this OriginAltarInfo self, int key)
        {
            foreach (int step in s_Neighbors)
            {
                if (self.IsNodeActive(key + step)) return true;
            }
            return false;
        }

        /// <summary>
        /// A map may be reset once it is open and the hour since the last reset (ResetTimes holds its end) is over.
        /// </summary>
        public static string CheckMapReset(this OriginAltarInfo self, int map)
        {
            if (self.MaxMap < map) return "Data_Error";
            if (self.ResetTimes > DateMgr.Game.Now) return "OriginAltar_ResetCool";
            return null;
        }

        /// <summary>
        /// The next map opens once every node of the highest open map (its assemble nodes aside) is active: the
        /// rule is guessed, no file holds the altar's unlock counts.
        /// </summary>
        public static void TryUnclokMap(this OriginAltarInfo self)
        {
            OriginAltarMapInfo next = OriginAltarMapConfigCategory.Instance.GetMapInfo(self.MaxMap + 1);
            OriginAltarMapInfo current = OriginAltarMapConfigCategory.Instance.GetMapInfo(self.MaxMap);
            if (next == null || current == null) return;
            foreach (OriginAltarMapNodeInfo node in current.Nodes.Values)
            {
                if (node.Type <= 0 || node.Type == OriginAltarMapConfigCategory.AssembleNodeConfigId) continue;
                if (!self.IsNodeActive(OriginAltarMapInfo.GetNodeKey(self.MaxMap, node.Coordinate()))) return;
            }
            ++self.MaxMap;
            self.SetNode(OriginAltarMapConfigCategory.Instance.GetBeginMapNodeKey(self.MaxMap), true);
        }
    }
}
