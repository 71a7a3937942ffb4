/*
 * Handles toggle nodes on the secret map through the DoSecretMapCheck callback, branching on the
 * config's SubType. Switch cycles which sub point is active. Open activates every sub point and
 * closes the node. Move hands off to DoSecretMapMoveByConfig, and any other subtype returns
 * Data_Error.
 */
using System;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public class CMD_SECRETMAP_TOGGLE : RoleCommand
    {

        public override ushort GetMsgID()
        {
            return 6137;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var mapInfo = player.Role.SecretMapInfo;
            Func<SecretMapNodeEns, AStarPathComponent, SecretMapConfig, DData> callback = (ens, component, config) =>
            {
                int triggerPos = args.QueryInt("TriggerPos");
                SecretMapToggleType toggleType = (SecretMapToggleType)config.SubType;
                switch (toggleType)
                {
                    case SecretMapToggleType.Switch:
                        // The layer stores the active sub point index, and a node without a record
                        // starts at -1 so the first toggle selects index 0. With three sub points
                        // the index runs 0, 1, 2, 0.
                        int layer = ens?.Layer ?? -1;
                        layer++;
                        if(layer >= config.SubPoint.Length)
                        {
                            layer = 0;
                        }
                        for (int i = 0; i < config.SubPoint.Length; i++)
                        {
                            var subConfig = SecretMapConfigCategory.Instance.Get(config.SubPoint[i]);
                            if(subConfig == null)
                            {
                                Log.Error($"秘境配置了错误的子节点: {config.Id}-{config.SubPoint[i]}");
                                continue;
                            }
                            // Each sub point is recorded at the trigger position, with 1 for the
                            // selected one and 0 for the rest. Sub ids missing from the table are
                            // logged and skipped.
                            SecretMapInfoSystem.StartRecord(mapInfo, triggerPos, subConfig, i == layer ? 1:0);
                        }

                        // The toggle node itself is recorded with the new index instead of being
                        // closed, so it can be switched again.
                        SecretMapInfoSystem.StartRecord(mapInfo, triggerPos, config, layer);
                        break;
                    case SecretMapToggleType.Open:
                        for (int i = 0; i < config.SubPoint.Length; i++)
                        {
                            var subConfig = SecretMapConfigCategory.Instance.Get(config.SubPoint[i]);
                            if (subConfig == null)
                            {
                                Log.Error($"秘境配置了错误的子节点: {config.Id}-{config.SubPoint[i]}");
                                continue;
                            }
                            // Open records every sub point with 1 and then closes the toggle with
                            // StartNode.
                            SecretMapInfoSystem.StartRecord(mapInfo, triggerPos, subConfig, 1);
                        }

                        SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config, 0);
                        break;
                    case SecretMapToggleType.Move:
                        var result = SecretMapInfoSystem.DoSecretMapMoveByConfig(mapInfo, config);
                        return result;
                    default:
                        return ResponseUtil.CommonError("Data_Error");
                }

                return ResponseUtil.Success;
            };

            return SecretMapInfoSystem.DoSecretMapCheck(mapInfo, args, SecretMapEventType.Toggle, callback);
        }
    }
}
