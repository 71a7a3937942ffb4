/*
 * Resolves a timing mini-game on a secret-map GamePoint node. The callback builds a game point
 * from the config's SubType with a seed, distance and speed, then tests the client's Percent. A
 * hit grants rewards and closes the node; a miss stores a running miss count in the node's layer.
 */
using System;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public class CMD_SECRETMAP_GAMEPOINT : RoleCommand
    {

        public override ushort GetMsgID()
        {
            return 6136;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var mapInfo = player.Role.SecretMapInfo;
            Func<SecretMapNodeEns, AStarPathComponent, SecretMapConfig, DData> callback = (ens, component, config) =>
            {
                int triggerPos = args.QueryInt("TriggerPos");
                // The layer counts the misses so far, and a missing node record means 0.
                int layer = (ens?.Layer ?? 0);

                DData data = new DData();
                // The seed combines position and miss count. For example, triggerPos 12 after 1
                // miss gives 12001, so each retry is built from a different seed.
                data.SetLong("seed", triggerPos * 1000 + layer);
                data.SetFloat("dist", config.Dist);
                data.SetFloat("speed", config.Speed);
                var point = BaseSGamePoint.Create((SGamePointType)config.SubType, data);
                bool isMatch = point.IsMatch(args.QueryFloat("Percent"));
                if (!isMatch)
                {
                    ++layer;
                    int nextTime = 0;
                    // This is always 2, so every second miss (layer 2, 4, and so on) stores
                    // nextTime as Now + 60, while other misses store 0.
                    int maxLayer = Mathf.Max(1, 2);
                    if (layer % maxLayer == 0)
                    {
                        nextTime = DateMgr.Game.Now + 60;
                    }
                    SecretMapInfoSystem.StartRecord(mapInfo, triggerPos, config, layer, nextTime);
                    return new DData("isFail", true);
                }

                SecretMapInfoSystem.RecRewards(player.Role.SecretMapInfo, player.Role.SecretMapInfo.Chapter, config, 2);
                SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config, 0);
                return new DData("bonus", player.Role.ExportBonus());
            };
            return SecretMapInfoSystem.DoSecretMapCheck(mapInfo, args, SecretMapEventType.GamePoint, callback);
        }
    }
}
