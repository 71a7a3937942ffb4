/*
 * Moves the player onto a maze hospital node for message 9514 without using it. It runs the same
 * time-out, click and node checks as message 9505, then sets the node to state 1.
 */
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    /// <summary>
    /// 医院服务
    /// </summary>
    public class CMD_MAZE_HOSPITAL_TO_POINT : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9514;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (player.MazeInfo.CheckTimeOver())
            {
                return ResponseUtil.CommonError("MazeTimeOver");
            }

            int id = args.QueryInt("id");
            if (!player.MazeInfo.CheckCanClick(id))
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }

            MazeNodeEns nodeEns = player.MazeNodeContainer.GetNode(id);
            if (nodeEns == null || nodeEns.NodeState == 4 || nodeEns.NodeType != 4)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }

            // InNode moves here when the node is still at state 0, or when six boxes are open and
            // the player is on another node. In every other case InNode is left as it was.
            if (nodeEns.NodeState == 0)
            {
                player.MazeInfo.InNode = id;
            }
            else if (player.MazeInfo.BoxCount == 6 && player.MazeInfo.InNode != id)
            {
                player.MazeInfo.InNode = id;
            }

            nodeEns.NodeState = 1;
            return ResponseUtil.Success;
        }
    }
}
