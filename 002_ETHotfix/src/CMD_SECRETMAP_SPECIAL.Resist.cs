using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// The resist events of CMD_SECRETMAP_SPECIAL, whose own half no file holds. Guessed from what the map's
    /// layout (SecretMapInfoSystem.InitMap: a resist source rings itself with obstacles of its SubPoint[0], SubAround
    /// cells around) and the turret (CMD_SECRETMAP_TURRET: a target's ring is cleared by starting its cells) show:
    /// touching the source clears its ring and the source, touching one of the ring's obstacles clears that one.
    /// </summary>
    public partial class CMD_SECRETMAP_SPECIAL
    {
        private void DoResist(SecretMapInfo mapInfo, AStarPathComponent component, Vector2Int coordinate)
        {
            SecretMapNodeInfo node = SecretMapHelper.Instance.GetMapInfo(mapInfo.Chapter, mapInfo.Map)?.GetNode(coordinate);
            SecretMapConfig config = SecretMapConfigCategory.Instance.Get(node?.Config ?? 0);
            if (config == null)
            {
                return;
            }
            if (config.SubAround > 0)
            {
                var ring = new Dictionary<Vector2Int, bool>();
                component.GetNearDict(coordinate, ring, config.SubAround);
                foreach (Vector2Int pos in ring.Keys)
                {
                    if (pos != coordinate)
                    {
                        SecretMapInfoSystem.StartNode(mapInfo, SecretMapLvInfo.Vec2Int(pos), config);
                    }
                }
            }
            SecretMapInfoSystem.StartNode(mapInfo, SecretMapLvInfo.Vec2Int(coordinate), config);
        }

        private void DoSubResist(SecretMapInfo mapInfo, AStarPathComponent component, Vector2Int coordinate, SecretMapConfig config)
        {
            SecretMapInfoSystem.StartNode(mapInfo, SecretMapLvInfo.Vec2Int(coordinate), config);
        }
    }
}
