/*
 * Resolves a choice node on the secret map by comparing the client's index with the config's
 * NeedCount. The matching answer grants rewards, closes the node and returns the bonus. Any other
 * answer records the node with layer -1 and a next time of Now + 600, then replies isFail.
 */
using System;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public class CMD_SECRETMAP_OPTION : RoleCommand
    {

        public override ushort GetMsgID()
        {
            return 6134;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var mapInfo = player.Role.SecretMapInfo;
            Func<SecretMapNodeEns, AStarPathComponent, SecretMapConfig, DData> callback = (ens, component, config) =>
            {
                SecretMapOptionType type = (SecretMapOptionType)config.SubType;
                int triggerPos = args.QueryInt("TriggerPos");
                int index = args.QueryInt("index");

                if (config.NeedCount != index)
                {
                    SecretMapInfoSystem.StartRecord(mapInfo, triggerPos, config, -1, DateMgr.Game.Now + 600);
                    // The index is 1-based into SubPoint, so index 2 reads SubPoint[1]. An index
                    // of 0, or one past the end, leaves config unchanged.
                    if (index > 0 && config.SubPoint.Length >= index)
                    {
                        int id = config.SubPoint[index - 1];
                        config = SecretMapConfigCategory.Instance.Get(id);
                    }
                    return new DData("isFail", true);
                }
                else
                {
                    SecretMapInfoSystem.RecRewards(player.Role.SecretMapInfo, player.Role.SecretMapInfo.Chapter, config, 2);
                    SecretMapInfoSystem.StartNode(mapInfo, triggerPos, config, 0);

                    DData response = new DData();

                    var bonus = player.Role.ExportBonus();
                    response.Add("bonus", bonus);

                    return response;
                }
            };

            return SecretMapInfoSystem.DoSecretMapCheck(mapInfo, args, SecretMapEventType.Option, callback);
        }
    }
}
