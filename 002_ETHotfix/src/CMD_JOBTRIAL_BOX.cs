/*
 * Claims the next job trial reward box for a job type. The position is one past the claimed box
 * level, and CheckBox returns an error string when the box can't be claimed. On success, the box
 * level is raised, the rewards are given and task record 1145 is incremented.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CMD_JOBTRIAL_BOX : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return (ushort)OperateCode.JobTrialBox;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int jobType = args.QueryInt(PlayerKey.JT);

            // With 2 boxes claimed, pos is 3.
            int pos = player.JobTrialInfo.GetBoxLevel(jobType) + 1;
            string error = player.JobTrialInfo.CheckBox(jobType, pos);
            if (!String.IsNullOrEmpty(error))
                return ResponseUtil.CommonError(error);
            //获取宝箱
            player.JobTrialInfo.AddBoxLevel(jobType);
            List<BonusInfo> bonus = JobTrialInfoExtension.GetBoxReward(jobType, pos);
            player.GiveBonus(bonus, "职业试炼", args.QueryBoolean(PlayerKey.Auto) ? 101 : 0);
            player.Role.AddTaskRecord(1145, 1);
            return ResponseUtil.Success;
        }
    }
}
