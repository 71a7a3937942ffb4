/*
 * Updates bounty task state. A positive IID updates that one task and errors if it is not found.
 * Zero or a negative IID updates all tasks.
 */
namespace ETHotfix
{
    using System;
    using ETModel;

    /// <summary>
    /// 更新悬赏任务
    /// </summary>
    public class CMD_REWARDBOARD_UPDATE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1655;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            long iid = args.QueryLong("IID");
            if (iid > 0)
            {
                RewardBoardContainer container = player.RewardBoard;
                RewardBoardEns ens = container.Get(iid);
                if (null == ens)
                {
                    return ResponseUtil.CommonError("RewardBoard_Not_Exist");
                }
                ens.UpdateTask();
            }
            else
            {
                player.RewardBoard.UpdateAll();
            }
            return await ResponseUtil.SuccessTask();
        }
    }
}
