/*
 * Handles a turret event on the player's secret map. The handler builds a callback and hands it to
 * SecretMapInfoSystem.DoSecretMapCheck with the Turret event type, and returns that call's result.
 * The callback receives a node entity, a path component and a config. On layer 0 it starts the
 * target node and its SubAround neighbours, then starts or records the trigger node. On a later
 * layer it grants the config's rewards and advances the entity's config to the first SubPoint.
 */
using ETModel;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ETHotfix
{
    public class CMD_SECRETMAP_TURRET : RoleCommand
    {
        public override ushort GetMsgID() => 6138;
 
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            SecretMapInfo mapInfo = player.Role.SecretMapInfo;
            
            Func<SecretMapNodeEns, AStarPathComponent, SecretMapConfig, DData> evEvent = (ens, component, config) =>
            {
                // TriggerPos defaults to 0 when absent. It is the node index given to StartNode or
                // StartRecord on the trigger branch below.
                int triggerPos = args.QueryInt("TriggerPos", 0);

                SecretMapTurretType type = (SecretMapTurretType)config.SubType;

                switch (type)
                {
                    case SecretMapTurretType.PatrolTurret:
                    case SecretMapTurretType.RandomTurret:
                    case SecretMapTurretType.OptionTurret:
                        {
                            // A null node entity counts as layer 0, so such a request takes the
                            // activation branch.
                            int layer = ens?.Layer ?? 0;
                            
                            if (layer == 0)
                            {
                                // ToPoints holds the target as an x,y pair, so fewer than two
                                // entries cannot form a coordinate; e.g. {3,5} gives the target
                                // (3,5).
                                if (config.ToPoints.Length <= 1)
                                {
                                    return ResponseUtil.CommonError("Data_Error");
                                }
                                Vector2Int dVec = new Vector2Int(config.ToPoints[0], config.ToPoints[1]);
                    
                                SecretMapLvInfo lvInfo = SecretMapHelper.Instance.GetMapInfo(mapInfo.Chapter, mapInfo.Map);
                                SecretMapNodeInfo node = lvInfo.GetNode(dVec);
                                // A missing node falls back to config id 0, and a null config from
                                // this lookup fails the request before anything is started.
                                SecretMapConfig subConfig = SecretMapConfigCategory.Instance.Get(node?.Config ?? 0);
                                if (subConfig == null)
                                    return ResponseUtil.CommonError("Data_Error");
                                
                                //其他炮台修改判定
                                Dictionary<Vector2Int, bool> tempDict = new Dictionary<Vector2Int, bool>();
                                if (subConfig.SubAround > 0)
                                {
                                    tempDict.Clear();
                                    // GetNearDict fills tempDict with positions within SubAround
                                    // of the target, and only its keys are used. The target itself
                                    // is skipped in the loop because it is started once right
                                    // after it.
                                    component.GetNearDict(dVec, tempDict, subConfig.SubAround);
                                    foreach (Vector2Int pos in tempDict.Keys)
                                    {
                                        if (pos == dVec)
                                            continue;
                                        SecretMapInfoSystem.StartNode(mapInfo, SecretMapLvInfo.Vec2Int(pos), subConfig);
                                    }
                                }
                                // The target is started with the target node's config, after
                                // converting its 2D position into the index form StartNode takes.
                                SecretMapInfoSystem.StartNode(mapInfo, SecretMapLvInfo.Vec2Int(dVec), subConfig);  
                                
                                // With no SubPoint entries the trigger node is started with the
                                // turret's own config; otherwise StartRecord is called for it with
                                // the value 1.
                                if (config.SubPoint.Length == 0 && type != SecretMapTurretType.FixedTurret)
                                {
                                    SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config);
                                }
                                else
                                {
                                    SecretMapInfoSystem.StartRecord(mapInfo, triggerPos, config, 1);
                                }
                            }
                            else
                            {
                                // A later layer needs an existing entity and at least one
                                // SubPoint, because the entity's config is replaced with
                                // SubPoint[0].
                                if (ens == null || config.SubPoint.Length == 0)
                                {
                                    return ResponseUtil.CommonError("Data_Error");    
                                }
                                // Rewards are taken from the current config for the map's chapter
                                // before the entity's config is advanced.
                                SecretMapInfoSystem.RecRewards(player.Role.SecretMapInfo,player.Role.SecretMapInfo.Chapter, config);
                                ens.Config = config.SubPoint[0];
                            }

                        }
                        break;
                    // Any turret subtype other than the three listed cases is rejected.
                    default:
                        return ResponseUtil.CommonError("Data_Error");
                }
            
                return ResponseUtil.Success;
            };
            return SecretMapInfoSystem.DoSecretMapCheck(mapInfo, args, SecretMapEventType.Turret, evEvent);
        }
    }
}
