/*
 * Completes one in-progress bounty task early. If its finish time has already passed, it calls
 * Complete(0) without charging or calling Finish. Otherwise it charges diamonds by the task's
 * quality, then calls Complete(1) and Finish.
 */
namespace ETHotfix
{
    using System;
    using ETModel;

    /// <summary>
    /// 加速悬赏任务
    /// </summary>
    public class CMD_REWARDBOARD_SPEEDUP : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1652;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            long iid = args.QueryLong("IID");

            RewardBoardContainer container = player.RewardBoard;
            RewardBoardEns ens = container.Get(iid);
            if (null == ens)
            {
                return ResponseUtil.CommonError("RewardBoard_Not_Exist");
            }
            // Only tasks in the Progress state can be sped up; any other state is rejected.
            if (ens.State != (int)RewardBoardEnsState.Progress)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            if (DateMgr.Game.Now >= ens.FinishTime)
            {
                ens.Complete(0);
                return await ResponseUtil.SuccessTask();
            }
            RewardBoardConfig config = ens.GetConfig();
            if (null == config)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // Quality indexes the cost table and is clamped to its last entry. For example, a
            // table of length 4 with quality 5 uses index 3.
            int quality = (int)config.Quality;
            if (quality >= CommonConfig.RewardBoardSpeedCost.Length)
            {
                quality = CommonConfig.RewardBoardSpeedCost.Length - 1;
            }
            int cost = CommonConfig.RewardBoardSpeedCost[quality];
            // Diamonds are checked before spending, so a shortfall leaves the task untouched.
            if (!player.CheckDiamond(cost))
            {
                return ResponseUtil.CommonError("NotEnough_Diamond");
            }
            player.UseDiamond(cost, /*扣除钻石*/"悬赏任务加速");

            ens.Complete(1);
            ens.Finish();
            return await ResponseUtil.SuccessTask();
        }
    }
}
