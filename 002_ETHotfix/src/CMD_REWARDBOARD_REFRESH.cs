/*
 * Regenerates the bounty task list. Refreshes are free up to the daily count. Past that, each
 * costs one RewardBoardChallenge item if held, otherwise 20 diamonds. The flag "b" is passed
 * straight to GenerateTasks.
 */
namespace ETHotfix
{
    using System;
    using ETModel;

    /// <summary>
    /// 刷新悬赏任务
    /// </summary>
    public class CMD_REWARDBOARD_REFRESH : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1653;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            bool b = args.QueryBoolean("b");
            // For example, with a daily count of 3 and 3 already used, the fourth refresh pays.
            if (player.Daily.RewardBoardRefreshTimes >= player.GetRewardBoardRefreshCount())
            {
                if (player.Role.CheckCost((int)ItemIdFixed.RewardBoardChallenge, 1))
                {
                    player.CostItem((int)ItemIdFixed.RewardBoardChallenge, 1, /*花费道具*/"悬赏任务", true);
                }
                else
                {
                    int diamond = 20;
                    if (!player.CheckDiamond(diamond))
                    {
                        return ResponseUtil.CommonError("NotEnough_Diamond");
                    }
                    player.UseDiamond(diamond, /*花费钻石*/"悬赏任务");
                }
            }
            // The counter grows on every refresh, paid ones included.
            player.Daily.RewardBoardRefreshTimes++;
            player.RewardBoard.GenerateTasks(false, b);
            return await ResponseUtil.SuccessTask();
        }
    }
}
