/*
 * Settles a secret-map battle reported by the client and pays out its result. The reported trigger
 * position and layer must match the values saved in player.Other, the node must not be done, and
 * the win flag must agree with a stored or queried battle record. The battle is then removed.
 * Monster nodes grant config rewards, close the node and count abyss totems in the level. Nest
 * nodes pay per-layer rewards and record the reached layer; they close with the finish value once
 * the last layer is cleared.
 */
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public class CMD_SECRETMAP_BALANCE_GAME : RoleCommand
    {

        public override ushort GetMsgID()
        {
            return 6129;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            bool isWin = args.QueryBoolean("isWin");
            int triggerPos = args.QueryInt("TriggerPos");

            int layer = args.QueryInt("Layer"); //关卡id
            BattleType battleType = BattleType.SecretMap;

            // A mismatch with the values saved for this player's battle means the report belongs
            // to a different battle.
            if (triggerPos != player.Other.QueryInt("SecretMapBattleTriggerPos", 0) ||
                layer != player.Other.QueryInt("SecretMapBattleLayer", 0))
            {
                return player.CommonError(battleType, "Battle_NotMatch");
            }

            var coordinate = SecretMapLvInfo.Int2Vec(triggerPos);
            var mapInfo = player.Role.SecretMapInfo;



            var chapterData = mapInfo.ChapterData;
            int map = chapterData.QueryInt("Map", 0);
            var playerNode = player.Role.SecretMapNodeContainer.GetNode(mapInfo.Chapter, map, triggerPos);

            if (playerNode != null && playerNode.IsDone)
            {
                return player.CommonError(battleType, "Data_Error");
            }

            var mapLayout = SecretMapHelper.Instance.GetMapInfo(mapInfo.Chapter, map);
            var node = mapLayout.GetNode(coordinate);

            // The player's saved node config, when non-zero, overrides the map layout's config for
            // that cell.
            int configId = (playerNode == null || playerNode.Config == 0) ? node.Config : playerNode.Config;

            var config = SecretMapConfigCategory.Instance.Get(configId);
            if (config == null)
            {
                return player.CommonError(battleType, "Data_Error");
            }

            DData response = new DData();

            int lvId = 1;
            SecretMapEventType eventType = (SecretMapEventType)config.Type;
            if (eventType == SecretMapEventType.Monster)
            {
                lvId = config.LvID;
            }
            else
            {
                // Non-monster events have LvCount layers, and the requested layer must not exceed
                // that. For example, LvCount 3 allows layers up to 3.
                if (config.LvCount < layer)
                {
                    return player.CommonError(battleType, "Data_Error");
                }

                lvId = config.GetLayerLv(layer);
            }

            // 需要去查询数据库
            {
                //没战斗记录 查询整个战斗
                bool queryData = args.QueryBoolean("isJump");
                // With isJump the player's stored battle record is used. Otherwise, or when none
                // is stored, the battle is queried with configId and level added to args.
                DData query = queryData ? player.GetBattleDb(battleType) : null;
                if (query == null)
                {
                    args.SetInt("configId", configId);
                    args.SetInt("level", lvId);

                    var battleDb = await BattleHelper.QueryBattleAuto(battleType, player, args);
                    query = battleDb;
                    if (query != null && !query.IsSuccess())
                    {
                        return player.CommonError(battleType, query);
                    }
                }

                // Having no record at all is accepted only for a reported loss; a reported win
                // needs a record whose iswin agrees.
                if (query == null)
                {
                    if (isWin)
                    {
                        return player.CommonError(battleType, "Battle_NotMatch");
                    }
                }
                else if (query.QueryBoolean("iswin") != isWin)
                {
                    return player.CommonError(battleType, "Battle_NotMatch");
                }
            }

            // Runs for both wins and losses, after every check has passed and before any reward is
            // given.
            player.RemoveBattle(battleType);


            if (isWin)
            {
                int chapter = mapInfo.Chapter;

                if (eventType == SecretMapEventType.Monster)
                {
                    // The last argument to RecRewards is 1 here, while the other event commands
                    // pass 2.
                    SecretMapInfoSystem.RecRewards(mapInfo, chapter, config, 1);
                    SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config, 0);

                    int instanceId = 55000;
                    int levelKeyID = config.LvID;

                    // When LvType is positive, LvID is resolved through GetLevelChapter into an
                    // instance and a level key. Otherwise the fixed instance 55000 and LvID are
                    // used as they are.
                    if (config.LvType > 0)
                    {
                        instanceId = SingleComponent<LevelHelper>.Instance.GetLevelChapter(levelKeyID, out levelKeyID);
                    }


                    var level = SingleComponent<LevelHelper>.Instance.GetLevel(instanceId,  levelKeyID);
                    
                    // Each detail whose unit race is AbyssTotems adds its Num to the
                    // DestoryAbyssTotems record. For example, two details of 3 and 2 totems add 5.
                    for (int d = 0; d < level.Detail.Length; d++)
                    {
                        int detailID = level.Detail[d];
                        var detail = SingleComponent<LevelHelper>.Instance.GetDetail(instanceId, detailID);

                        if (detail != null && UnitConfigCategory.Instance.GetUnitRace(detail.UnitID) == UnitRace.AbyssTotems)
                        {
                            player.AddGlobalAttrRecord(GlobalAttrRequire.DestoryAbyssTotems, detail.Num);
                        }
                    }
                }
                else if (eventType == SecretMapEventType.Nest)
                {

                    // Layer-keyed LvRewards take precedence, and each entry under the layer's key
                    // gives num of itemId. Otherwise GetLayerRewards supplies a flat array.
                    if (config.LvRewards != null && config.LvRewards.Count > 0)
                    {
                        var lvRewards = config.LvRewards;

                        var list = lvRewards.QueryDataList(layer.ToString(), false);
                        if (list != null && list.Count > 0)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                var item = list[i];
                                int itemId = item.QueryInt("itemId");
                                int num = item.QueryInt("num");

                                player.GiveBonus(itemId, num, "秘境战斗");
                            }
                        }
                    }
                    else
                    {
                        int[] rewards = config.GetLayerRewards(layer);

                        // The array is read as item and count pairs. For example, {101, 5, 102, 1}
                        // gives 5 of item 101 and 1 of item 102.
                        for (int i = 0; i < rewards.Length; i += 2)
                        {
                            int itemId = rewards[i];
                            int num = rewards[i + 1];

                            player.GiveBonus(itemId, num, "秘境战斗");
                        }
                    }

                    // Makes sure a node record exists before its Layer is set.
                    SecretMapInfoSystem.AddNodeData(mapInfo, mapInfo.Chapter, map, triggerPos, true);
                    playerNode = player.Role.SecretMapNodeContainer.GetNode(mapInfo.Chapter, map, triggerPos);
                    playerNode.Layer = layer;
                    // Only clearing the last layer, for example layer 3 of LvCount 3, adds the
                    // chapter finish value and closes the node; earlier layers just save progress.
                    if (layer >= config.LvCount)
                    {
                        SecretMapInfoSystem.AddFinishValue(mapInfo, chapter, config.FinishValue);
                        SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config, 0);
                    }
                }
            }



            // ExportBonus is returned for losses as well as wins.
            response.Set("bonus", player.Role.ExportBonus());
            return response;
        }
    }
}
