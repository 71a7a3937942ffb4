/*
 * A GM command that edits the calling player's dice map state. The "type" string picks the case,
 * and the argument comes from "num", or from "id" and "index" where a case needs them. Every case
 * ends in the same success reply, including unknown types and a missing buff config, so problems
 * show only in the error log.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class dice_oper : IGMCommand
    {
        public override async ETTask<DData> Handle(Player player, DData args)
        {
            string type = args.QueryString("type");
            switch (type)
            {
                // Clears map info, rebuilds the node container at level 1 with 0 as its second
                // argument, restarts BalanceTime at the start of the game day and zeroes records
                // 1062 to 1070 and 1073 to 1077. It then posts the level left after the reset to
                // the DiceMap rank list.
                case "reset":
                {
                    player.DiceMapInfo.Clear();
                    player.DiceMapNodeContainer.ResetLevelUp(1, 0);
                    player.DiceMapInfo.BalanceTime = DateMgr.Game.GetDayStartTime();
                    player.SetRecord(1062, 0);
                    player.SetRecord(1063, 0);
                    player.SetRecord(1064, 0);
                    player.SetRecord(1065, 0);
                    player.SetRecord(1066, 0);
                    player.SetRecord(1067, 0);
                    player.SetRecord(1068, 0);
                    player.SetRecord(1069, 0);
                    player.SetRecord(1070, 0);

                    player.SetRecord(1073, 0);
                    player.SetRecord(1074, 0);
                    player.SetRecord(1075, 0);
                    player.SetRecord(1076, 0);
                    player.SetRecord(1077, 0);

                    Api.Zone.PostDefaultZone(PlayerRankListType.DiceMap,
                        new DData("player", player.Guid, "score", player.DiceMapInfo.Level));
                    break;
                }
                case "setdicenum":
                {
                    // Sets a value on the shared DiceMapHelper instance rather than on this
                    // player, so the change is not scoped to the caller.
                    DiceMapHelper.Instance.DiceNumDebug = args.QueryInt("num");
                    break;
                }
                case "setdicelevel":
                {
                    player.DiceMapInfo.Level = args.QueryInt("num");
                    player.DiceMapInfo.PosIndex = 1;
                    player.DiceMapInfo.EventOccupationData = new DData();
                    // Rebuilds the nodes at the new level and keeps the current GuardenNum, after
                    // the position has been put back to 1 and the occupation data emptied.
                    player.DiceMapNodeContainer.ResetLevelUp(player.DiceMapInfo.Level,
                        player.DiceMapNodeContainer.GuardenNum());
                    // Started with Coroutine and not awaited, so the reply does not wait for
                    // unlock 25 to finish.
                    SingleComponent<UnlockHelper>.Instance.DoUnlock(player, 25).Coroutine();
                    break;
                }
                case "setdiceexp":
                {
                    player.DiceMapInfo.Exp = args.QueryInt("num");
                    break;
                }
                case "buff":
                {
                    int buffid = args.QueryInt("num");
                    DiceMapRandomEventConfig config =
                        DiceMapRandomEventConfigCategory.Instance.Get(buffid) as DiceMapRandomEventConfig;
                    if (config == null)
                    {
                        Log.Error("错误buff");
                        break;
                    }

                    player.DiceMapInfo.AddBuffTimes(config.Id, config.Arg, player.DiceMapInfo.InMatchMap);
                    break;
                }
                case "eventstop":
                {
                    int times = args.QueryInt("num");
                    int id = args.QueryInt("id");
                    // Calls AddEventStopNum once per count, so a num of 0 or less adds nothing.
                    for (int i = 0; i < times; i++)
                    {
                        player.DiceMapInfo.AddEventStopNum(id);
                    }
                    break;
                }
                case "eventmatch":
                {
                    int id = args.QueryInt("id");
                    if (player.DiceMapInfo.MatchTimes == null)
                    {
                        player.DiceMapInfo.MatchTimes = new DData();
                    }
                    // Adds 1 under the id as a string key, creating the table first if it is
                    // absent; assigning MatchTimes to itself afterwards sends the changed object
                    // back through the property's setter.
                    player.DiceMapInfo.MatchTimes.AddInt(id.ToString(), 1);
                    player.DiceMapInfo.MatchTimes = player.DiceMapInfo.MatchTimes;
                    break;
                }
                case "randomevent":
                {
                    int index = args.QueryInt("index");
                    int id = args.QueryInt("id");
                    var node = player.DiceMapNodeContainer.GetNode(player.DiceMapInfo.GetMapLevel(), index);
                    // Only a node that already has a nonzero random event gets it replaced; a
                    // missing node or a node with event 0 is left as it is.
                    if (node == null || node.RandomEvent == 0)
                    {
                        break;
                    }

                    node.RandomEvent = id;
                    break;
                }
                default:
                {
                    Log.Error("未处理的type" + args.QueryString("type"));
                    break;
                }
            }

            return await ResponseUtil.SuccessTask();
        }
    }
}
