/*
 * Resolves a click on an empty maze node (type 0) for message 9503. While fewer than six battles
 * exist and BattleProb is not 0, a roll may turn the node into a type-2 battle at state 1 and
 * answer with "b" set to true. Otherwise the node is marked at state 4 and BattleProb grows.
 */
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    /// <summary>
    /// 空白节点
    /// </summary>
    public class CMD_MAZE_NULL_POINT : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9503;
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
            if (nodeEns == null || nodeEns.NodeState == 4 || nodeEns.NodeType != 0)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }

            // The roll is 1 to 10 against BattleProb, plus 5 when CheckAdjacent is true for this
            // id. For example, BattleProb 4 with the bonus succeeds on 1 to 9.
            if (player.MazeInfo.BattleCount1 + player.MazeInfo.BattleCount2 < 6 && player.MazeInfo.BattleProb != 0)
            {
                int add = player.MazeInfo.CheckAdjacent(id) ? 5 : 0;
                int ran = RandomX.I.Next(1, 11);
                if (ran <= player.MazeInfo.BattleProb + add)
                {
                    nodeEns.NodeType = 2;
                    // Resetting BattleProb to 0 makes the next empty node skip the roll, and that
                    // node then sets the value to 3.
                    player.MazeInfo.BattleProb = 0;
                    nodeEns.NodeState = 1;
                    nodeEns.BattleLevel = player.MazeInfo.GetBattleLevel();
                    player.MazeInfo.InNode = id;
                    DA.LogMaze(player.Role, 2, nodeEns.BattleLevel, id, 2, 0, 0, player.MazeInfo.InStorey, 0, 0, 0);
                    return new DData("b", true);
                }
            }

            // After a miss the chance grows by one per empty node: from 0 it goes to 3, then 4, 5
            // and so on.
            if (player.MazeInfo.BattleProb == 0)
            {
                player.MazeInfo.BattleProb = 3;
            }
            else
            {
                player.MazeInfo.BattleProb += 1;
            }

            player.MazeInfo.InNode = id;
            nodeEns.NodeState = 4;
            return ResponseUtil.Success;
        }
    }
}
