/*
 * Opens a maze box node (type 3) for message 9504. After the time-out, click and node checks, it
 * marks the node used, counts the box, gives the floor's box reward and records it in MazeInfo.
 * When this is the sixth box, it turns random untouched empty nodes into battle nodes, aiming for
 * six battles in total, and then closes every remaining unvisited node. The response holds the
 * role's exported bonus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    /// <summary>
    /// 打宝箱
    /// </summary>
    public class CMD_MAZE_REWORD_POINT : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9504;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (player.MazeInfo.CheckTimeOver())
            {
                return ResponseUtil.CommonError("MazeTimeOver");
            }

            string nodeId = args.QueryString("id");
            int id = int.Parse(nodeId);
            if (!player.MazeInfo.CheckCanClick(id))
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }

            MazeNodeEns nodeEns = player.MazeNodeContainer.GetNode(nodeId);
            if (nodeEns == null || nodeEns.NodeState == 4 || nodeEns.NodeType != 3)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }

            player.MazeInfo.InNode = id;
            nodeEns.NodeState = 4;
            player.MazeInfo.BoxCount += 1;
            // The reward config is looked up with type 1 and the current floor. A missing config
            // gives no reward and does not fail the request.
            List<BonusInfo> reward = MazeRewardConfigCategory.Instance.GetConfig(1, player.MazeInfo.InStorey)?.GetBonusInfos();
            if (reward != null)
            {
                for (int i = 0; i < reward.Count; i++)
                {
                    player.Role.GiveBonus(reward[i], "迷宫");
                }
                player.MazeInfo.AddRewardData(reward);
            }
            DA.LogMaze(player.Role, 3, 0, id, 3, 0, 0, player.MazeInfo.InStorey, 0, 0, 0);
            // Runs only when BoxCount reaches exactly 6.
            if (player.MazeInfo.BoxCount == 6)
            {
                // count is how many battles are still missing from six. For example, two level-1
                // battles and one level-2 battle so far give count 3.
                int count = 6 - (player.MazeInfo.BattleCount1 + player.MazeInfo.BattleCount2);
                DA.LogMaze(player.Role, 4, 0, 0, 0, 0, 0, player.MazeInfo.InStorey, count, 0, 0);
                //刷新Boss
                if (count > 0)
                {
                    List<string> curIds = new List<string>();
                    foreach (MazeNodeEns node in player.MazeNodeContainer.Values)
                    {
                        // Candidates are empty nodes still at state 0.
                        if (node.NodeType == 0 && node.NodeState == 0)
                            curIds.Add(node.Index);
                    }
                    var selectItems = RandomX.I.SelectItems(curIds, count);
                    if (selectItems != null && selectItems.Count > 0)
                    {
                        foreach (string item in selectItems)
                        {
                            MazeNodeEns node = player.MazeNodeContainer.GetNode(item);
                            if (node != null)
                            {
                                // Each picked node becomes a battle at state 3 with a level from
                                // GetBattleLevel. Its NoBattleData key k{floor}_{level} and the
                                // matching battle counter each rise by one; for example, floor 2
                                // at level 1 uses key k2_1 and raises BattleCount1.
                                node.NodeType = 2;
                                node.NodeState = 3;
                                node.BattleLevel = player.MazeInfo.GetBattleLevel();
                                string key = $"k{player.MazeInfo.InStorey}_{node.BattleLevel}";
                                int kv = player.MazeInfo.NoBattleData.QueryInt(key);
                                player.MazeInfo.NoBattleData.Set(key,kv+1);
                                if(node.BattleLevel==1)
                                {
                                    player.MazeInfo.BattleCount1 += 1;
                                }
                                else
                                {
                                    player.MazeInfo.BattleCount2 += 1;
                                }
                            }
                           
                        }
                    }
                }
                player.MazeInfo.NoBattleData = player.MazeInfo.NoBattleData;

                // Every node still at state 0 is closed: empty ones go to state 4 and all others
                // to state 1. The new battle nodes are already at state 3, so they are left as
                // they are.
                foreach (MazeNodeEns node in player.MazeNodeContainer.Values)
                {
                    if(node.NodeState==0)
                    {
                        if (node.NodeType==0)
                        {
                            node.NodeState = 4;
                        }
                        else
                        {
                            node.NodeState = 1;
                        }
                    }
                }
            }
            DData bonus = player.Role.ExportBonus();
            DData scriptJson = new DData();
            scriptJson.Set("bonus", bonus);
            return scriptJson;
        }
    }
}
