/*
 * Opens a case node on the secret map by spending the required items. The cell's config must be a
 * Case event with its prerequisite points met. The cell must be adjacent to the player's current
 * coordinate on the map's path component, and GetCaseSatisfy must pass. Items are then consumed
 * for the case and each of its sub points, rewards are granted and the node is closed. Failed
 * checks reply with Data_Error, or with the config's NeedTip when the player lacks items.
 */
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public class CMD_SECRETMAP_CASE : RoleCommand
    {

        public override ushort GetMsgID()
        {
            return 6132;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int triggerPos = args.QueryInt("TriggerPos");

            var coordinate = SecretMapLvInfo.Int2Vec(triggerPos);
            var mapInfo = player.Role.SecretMapInfo;

            var chapterData = mapInfo.ChapterData;
            int map = chapterData.QueryInt("Map", 0);
            var playerNode = player.Role.SecretMapNodeContainer.GetNode(mapInfo.Chapter, map, triggerPos);

            // A node this player has already finished is refused.
            if (playerNode != null && playerNode.IsDone)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var mapLayout = SecretMapHelper.Instance.GetMapInfo(mapInfo.Chapter, map);
            var node = mapLayout.GetNode(coordinate);

            int configId = (playerNode == null || playerNode.Config == 0) ? node.Config : playerNode.Config;

            var config = ConfigComponentHelper.Get<SecretMapConfig>(ETModel.Game.Scene.GetComponent<ConfigComponent>(), configId);
            if (config == null || config.Type != (int)SecretMapEventType.Case)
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

            // A case can only be opened from a neighbouring cell, unlike Product nodes in the
            // resource command.
            if (!pathComponent.CheckIsNear(mapInfo.Coordinate, coordinate))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (!config.GetCaseSatisfy(player))
            {
                return ResponseUtil.CommonError(config.NeedTip);
            }

            // Items are spent for the main config first, then for each sub point config that
            // exists; unknown sub ids are skipped.
            CostCaseItems(player, config);

            if (config.SubPoint != null)
            {
                for (int i = 0; i < config.SubPoint.Length; i++)
                {
                    var subConfig = SecretMapConfigCategory.Instance.Get(config.SubPoint[i]);
                    if (subConfig != null)
                    {
                        CostCaseItems(player, subConfig);
                    }
                }
            }

            SecretMapInfoSystem.RecRewards(player.Role.SecretMapInfo, player.Role.SecretMapInfo.Chapter, config, 2);
            SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config, 0);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Spends items according to the config's SubType, and other case types spend nothing. For
        /// Mat, each listed item id costs one unit if the player holds any. For MultiMat, NeedItems
        /// is read as item and count pairs; for example {7, 3} costs 3 of item 7 when the player
        /// has at least 3. An item the player lacks is skipped rather than failing the request.
        /// </summary>
        private void CostCaseItems(Player player, SecretMapConfig config)
        {
            SecretMapCaseType caseType = (SecretMapCaseType)config.SubType;
            switch (caseType)
            {
                case SecretMapCaseType.Mat:
                    for (int j = 0; j < config.NeedItems.Length; j++)
                    {
                        int itemId = config.NeedItems[j];
                        long nowNum = player.GetItemNum(itemId);
                        if (nowNum >= 1)
                        {
                            player.CostItem(itemId, 1, "秘境战斗", true);
                        }
                    }
                    break;
                case SecretMapCaseType.MultiMat:
                    for (int j = 0; j < config.NeedItems.Length; j += 2)
                    {
                        // A trailing id with no count after it is ignored.
                        if (j == config.NeedItems.Length - 1) break;
                        int itemId = config.NeedItems[j];
                        int costNum = config.NeedItems[j + 1];

                        long nowNum = player.GetItemNum(itemId);
                        if (nowNum >= costNum)
                        {
                            player.CostItem(itemId, costNum, "秘境战斗", true);
                        }
                    }
                    break;
            }
        }
    }
}
