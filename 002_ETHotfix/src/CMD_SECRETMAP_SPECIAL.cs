/*
 * Handles special nodes on the secret map by switching on the config's SubType inside the
 * DoSecretMapCheck callback. Most branches change other cells (their event config, effect, fog or
 * prefab) or the chapter's buff and hero lists, then close the triggering node with StartNode. The
 * helpers return null on success, and a DData they return, such as a Data_Error, replaces the
 * default Success reply. Unknown subtypes just close the node.
 */
using System;
using ETModel;
using System.Collections.Generic;
using UnityEngine;

namespace ETHotfix
{
    public partial class CMD_SECRETMAP_SPECIAL : RoleCommand
    {

        public override ushort GetMsgID()
        {
            return 6135;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var mapInfo = player.Role.SecretMapInfo;
            Func<SecretMapNodeEns, AStarPathComponent, SecretMapConfig, DData> callback = (ens, component, config) =>
            {
                int triggerPos = args.QueryInt("TriggerPos");
                var coordinate = SecretMapLvInfo.Int2Vec(triggerPos);

                DData result = null;
                // Resist and SubResist leave result null, so they answer Success.
                switch ((SecretMapSpecialType)config.SubType)
                {
                    case SecretMapSpecialType.Resist:
                        DoResist(mapInfo, component, coordinate);
                        break;
                    case SecretMapSpecialType.SubResist:
                        DoSubResist(mapInfo, component, coordinate, config);
                        break;
                    case SecretMapSpecialType.Buff:
                        result = DoBuff(mapInfo, triggerPos, config);
                        break;
                    case SecretMapSpecialType.Hero:
                        result = DoHero(mapInfo, triggerPos, config);
                        break;
                    case SecretMapSpecialType.ChangeEvent:
                        result = DoChangeEvent(mapInfo, triggerPos, config);
                        break;
                    case SecretMapSpecialType.ChangeEffect:
                        result = DoChangeEffect(mapInfo, triggerPos, config);
                        break;
                    case SecretMapSpecialType.LightFog:
                        result = DoLightFog(mapInfo, triggerPos, config);
                        break;
                    case SecretMapSpecialType.TriggerNode:
                        result = DoTriggerNode(mapInfo, triggerPos, config);
                        break;
                    case SecretMapSpecialType.PreTrigger:
                        // PreTrigger closes the node only once the finish items for ToPoints are
                        // met. Otherwise an existing node record is reset: it is removed when the
                        // layout cell is a Default cell with no config, and otherwise given config
                        // 20.
                        if (config.CheckFinishItems(player, config.ToPoints))
                        {
                            SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config, 0);
                        }
                        else
                        {
                            if (ens != null)
                            {
                                var mapLayout = SecretMapHelper.Instance.GetMapInfo(ens.Chapter, ens.Map);
                                var node = mapLayout.GetNode(SecretMapLvInfo.Int2Vec(triggerPos));//当前点的信息


                                if (node.Type == (int)SecretMapEventType.Default && node.Config == 0)//开始点
                                {
                                    player.SecretMapNodeContainer.Remove(ens.Index);
                                }
                                else
                                {
                                    ens.Config = 20;//回归默认
                                }
                            }
                        }
                        break;
                    default:
                        SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config, 0);
                        break;
                }

                if (result != null)
                {
                    return result;
                }

                return ResponseUtil.Success;
            };
            return SecretMapInfoSystem.DoSecretMapCheck(mapInfo, args, SecretMapEventType.Special, callback);
        }

        /// <summary>
        /// Adds this config's id to the current chapter's buff list and closes the node. The three
        /// buff arrays must be non-empty and equally long; for example, 2 icons need 2 keys and 2
        /// values.
        /// </summary>
        private DData DoBuff(SecretMapInfo mapInfo, int triggerPos, SecretMapConfig config)
        {

            if (config.BuffIcons.Length == 0 || config.BuffIcons.Length != config.BuffKeys.Length || config.BuffIcons.Length != config.BuffValues.Length)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            List<int> list = SecretMapInfoSystem.GetBuffList(mapInfo, mapInfo.Chapter);
            if (list == null)
            {
                list = new List<int>();
            }
            // Ids are appended without checking for duplicates.
            list.Add(config.Id);
            SecretMapInfoSystem.SaveBuffList(mapInfo, mapInfo.Chapter, list);

            SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config, 0);
            return null;
        }

        /// <summary>
        /// Creates one special unit per SubPoint entry and records their ids in the current
        /// chapter's hero list. NeedTip is parsed as a DData holding Quality, Level and the data
        /// passed to ExportCustomEquip. Each created unit gets that level and refreshed growth,
        /// plus those equips when any were exported.
        /// </summary>
        private DData DoHero(SecretMapInfo mapInfo, int triggerPos, SecretMapConfig config)
        {
            if (config.SubPoint.Length == 0 || string.IsNullOrEmpty(config.NeedTip))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            List<long> list = SecretMapInfoSystem.GetHeroList(mapInfo, mapInfo.Chapter);
            if (list == null)
            {
                list = new List<long>();
            }

            Player player = mapInfo.Domain.Player;

            DData heroInfo = new DData(config.NeedTip);
            int quality = heroInfo.QueryInt("Quality");
            int level = heroInfo.QueryInt("Level");

            DData equips = player.ExportCustomEquip(heroInfo);

            for (int i = 0; i < config.SubPoint.Length; i++)
            {
                long id = 0;
                // AddSpecialUnit fills id by ref, and a unit that GetUnit cannot find afterwards
                // is left out of the list.
                player.AddSpecialUnit(ref id, config.SubPoint[i], "秘境战斗", 5, 1, quality);
                var unit = player.GetUnit(id);
                if (unit != null)
                {
                    unit.Level = level;
                    unit.RefreshGrow();
                    if (equips != null && equips.Count > 0)
                    {
                        unit.Equips = equips;
                    }

                    list.Add(id);
                }
            }

            SecretMapInfoSystem.SaveHeroList(mapInfo, mapInfo.Chapter, list);

            SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config, 0);
            return null;
        }

        /// <summary>
        /// ToPoints holds x,y pairs and SubPoint holds one config per pair, so pair k uses
        /// SubPoint[k]. Each target cell on the current map is replaced with its sub config, and it
        /// takes the sub config's effect when that effect is set. SubPoint must be at least half as
        /// long as ToPoints.
        /// </summary>
        private DData DoChangeEvent(SecretMapInfo mapInfo, int triggerPos, SecretMapConfig config)
        {
            if (config.ToPoints.Length < 2 || config.SubPoint.Length < config.ToPoints.Length / 2)
            {
                Log.Error($"秘境配置错误: {config.Id}");
                return ResponseUtil.CommonError("Data_Error");
            }

            bool hasTrigger = false;
            int len = config.ToPoints.Length;
            // 遍历坐标点
            for (int i = 0; i < len; i += 2)
            {
                // With an odd length, for example 5 values, the trailing value is skipped.
                if (i == len - 1) break;
                int x = config.ToPoints[i];
                int y = config.ToPoints[i + 1];
                var mapPoint = new Vector2Int(x, y);
                int mapInt = SecretMapLvInfo.Vec2Int(mapPoint);

                var subConfig = SecretMapConfigCategory.Instance.Get(config.SubPoint[i / 2]);
                if (subConfig == null)
                {
                    continue;
                }

                // 变化事件
                SecretMapInfoSystem.MoveNode(mapInfo, mapInfo.Map, mapInt, mapInt, true, subConfig);
                // When one of the changed cells is the trigger itself it already carries its new
                // config, so StartNode is not called on it below.
                if (mapInt == triggerPos)
                {
                    hasTrigger = true;
                }

                // 改变改变格子的特效
                if (!string.IsNullOrEmpty(subConfig.Effect))
                {
                    var ens = mapInfo.Domain.SecretMapNodeContainer.GetNode(mapInfo.Chapter, mapInfo.Map, mapInt);
                    if (ens != null)
                    {
                        ens.SetEffect(subConfig.Effect);
                    }
                }
            }

            if (!hasTrigger)
            {
                SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config, 0);
            }
            return null;
        }

        /// <summary>
        /// Lights every x,y pair of ToPoints on the current map by adding a LightFog node record.
        /// Those nodes get the config's Prefab when one is set, and the trigger node is then
        /// closed.
        /// </summary>
        private DData DoLightFog(SecretMapInfo mapInfo, int triggerPos, SecretMapConfig config)
        {
            if (config.ToPoints.Length < 2)
            {
                Log.Error($"秘境配置错误: {config.Id}");
                return ResponseUtil.CommonError("Data_Error");
            }

            int len = config.ToPoints.Length;
            // 遍历坐标点
            for (int i = 0; i < len; i += 2)
            {
                if (i == len - 1) break;
                int x = config.ToPoints[i];
                int y = config.ToPoints[i + 1];
                var mapPoint = new Vector2Int(x, y);
                int mapInt = SecretMapLvInfo.Vec2Int(mapPoint);

                // 点亮节点
                SecretMapInfoSystem.AddNodeData(mapInfo, mapInfo.Chapter, mapInfo.Map, mapInt, false, (int)SecretMapEventType.LightFog);

                if (!string.IsNullOrEmpty(config.Prefab))
                {
                    var ens = mapInfo.Domain.SecretMapNodeContainer.GetNode(mapInfo.Chapter, mapInfo.Map, mapInt);
                    SecretMapInfoSystem.SetPrefab(ens, config.Prefab);
                }
            }

            SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config, 0);
            return null;
        }

        /// <summary>
        /// Only checks that ToPoints holds at least one pair before closing the trigger node.
        /// </summary>
        private DData DoTriggerNode(SecretMapInfo mapInfo, int triggerPos, SecretMapConfig config)
        {
            if (config.ToPoints.Length < 2)
            {
                Log.Error($"秘境配置错误: {config.Id}");
                return ResponseUtil.CommonError("Data_Error");
            }

            SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config, 0);
            return null;
        }

        /// <summary>
        /// ToPoints holds groups of four (chapter, map, x, y), so cells in other chapters or maps
        /// can be changed. For example, {2, 1, 5, 3} targets cell (5,3) of map 1 in chapter 2. Each
        /// target gets a node record and the config's Effect, and a length that is not a multiple
        /// of four is rejected.
        /// </summary>
        private DData DoChangeEffect(SecretMapInfo mapInfo, int triggerPos, SecretMapConfig config)
        {
            if (config.ToPoints.Length < 4 || config.ToPoints.Length % 4 != 0)
            {
                Log.Error($"秘境配置错误: {config.Id}   ToPoints 坐标错误");
                return ResponseUtil.CommonError("Data_Error");
            }
            var container = mapInfo.Domain.SecretMapNodeContainer;
            string effect = config.Effect;

            int len = config.ToPoints.Length;
            // 遍历坐标点
            for (int i = 0; i < len; i += 4)
            {
                int chapter = config.ToPoints[i];
                int map = config.ToPoints[i + 1];
                int x = config.ToPoints[i + 2];
                int y = config.ToPoints[i + 3];

                var mapPoint = new Vector2Int(x, y);
                int mapInt = SecretMapLvInfo.Vec2Int(mapPoint);

                // The record is added before GetNode reads it for the effect.
                SecretMapInfoSystem.AddNodeData(mapInfo, chapter, map, mapInt, false, -1);

                var ens = container.GetNode(chapter, map, mapInt);
                if (ens != null)
                {
                    ens.SetEffect(effect);
                }
            }

            SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config, 0);
            return null;
        }
    }
}
