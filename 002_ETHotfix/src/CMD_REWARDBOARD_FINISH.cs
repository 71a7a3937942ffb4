/*
 * Finishes every completed bounty task in one request. It returns an error only when no task was
 * complete.
 */
namespace ETHotfix
{
    using System;
    using ETModel;

    /// <summary>
    /// 领取悬赏任务
    /// </summary>
    public class CMD_REWARDBOARD_FINISH : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1654;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            bool anyOne = false;
            RewardBoardContainer container = player.RewardBoard;
            foreach (RewardBoardEns ens in container.Values)
            {
                if (ens.IsComplete())
                {
                    ens.Finish();
                    anyOne = true;
                }
            }
            if (!anyOne)
            {
                return ResponseUtil.CommonError("RewardBoard_Not_Exist");
            }
            return await ResponseUtil.SuccessTask();
        }
    }
}
