/*
 * Collects a Collection or Product resource node on the secret map. The cell's config comes from
 * the player's saved node or from the map layout. It must be one of those two event types with its
 * prerequisite points met, and the cell must normally be adjacent to the player. Rewards are then
 * granted and the node is closed.
 */
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public class CMD_SECRETMAP_RES_REC : RoleCommand
    {

        public override ushort GetMsgID()
        {
            return 6130;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int triggerPos = args.QueryInt("TriggerPos");

            var coordinate = SecretMapLvInfo.Int2Vec(triggerPos);
            var mapInfo = player.Role.SecretMapInfo;

            var chapterData = mapInfo.ChapterData;
            int map = chapterData.QueryInt("Map", 0);
            var playerNode = player.Role.SecretMapNodeContainer.GetNode(mapInfo.Chapter, map, triggerPos);

            if (playerNode != null && playerNode.IsDone)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var mapLayout = SecretMapHelper.Instance.GetMapInfo(mapInfo.Chapter, map);
            var node = mapLayout.GetNode(coordinate);

            // A saved Config of 0 falls back to the layout's config for the cell.
            int configId = (playerNode == null || playerNode.Config == 0) ? node.Config : playerNode.Config;

            var config = ConfigComponentHelper.Get<SecretMapConfig>(ETModel.Game.Scene.GetComponent<ConfigComponent>(), configId);
            if (config == null || (config.Type != (int)SecretMapEventType.Collection && config.Type != (int)SecretMapEventType.Product))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (!config.CheckPrePoint(player, mapInfo.Chapter, map))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var pathComponent = SecretMapHelper.Instance.GetPathComponent(mapInfo.Chapter, map);
            if (pathComponent == null || pathComponent.IsDisposed)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // A Product node may also be collected while standing on it. Every other case needs
            // the cell to neighbour the player's coordinate on the path component.
            if (config.Type != (int)SecretMapEventType.Product || mapInfo.Coordinate != coordinate)
            {
                if (!pathComponent.CheckIsNear(mapInfo.Coordinate, coordinate))
                {
                    return ResponseUtil.CommonError("Data_Error");
                }
            }

            // Rewards use mode 2, as in the other event commands, before StartNode closes the node
            // with 0.
            SecretMapInfoSystem.RecRewards(player.Role.SecretMapInfo, player.Role.SecretMapInfo.Chapter, config, 2);
            SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config, 0);

            return ResponseUtil.Success;
        }
    }
}
