/*
 * Handles a Move event on the secret map. DoSecretMapCheck is given the Move event type and a
 * callback, and the callback moves the player with DoSecretMapMove using the request's TriggerPos
 * and the node's config.
 */
using System;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public class CMD_SECRETMAP_EVENT_MOVE : RoleCommand
    {

        public override ushort GetMsgID()
        {
            return 6133;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var mapInfo = player.Role.SecretMapInfo;

            Func<SecretMapNodeEns, AStarPathComponent, SecretMapConfig, DData> callback = (ens, component, config) =>
            {
                int triggerPos = args.QueryInt("TriggerPos");

                return SecretMapInfoSystem.DoSecretMapMove(mapInfo, triggerPos, config);
            };
            return SecretMapInfoSystem.DoSecretMapCheck(mapInfo, args, SecretMapEventType.Move, callback);
        }
    }
}
