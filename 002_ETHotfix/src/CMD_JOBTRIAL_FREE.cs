/*
 * Gives the free job trial reward only while the daily counter p31 is zero. The reward id and
 * amount come from JobTrialFreeReward[0] and [1], and the counter is then raised to 1.
 */
using System;
using ETModel;


namespace ETHotfix
{
    public class CMD_JOBTRIAL_FREE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return (ushort)OperateCode.JobTrialFree;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlock(160))
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);

            int times = player.Daily.GetInt("p31", 0);
            if (times > 0)
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);
            player.GiveBonus(CommonConfig.JobTrialFreeReward[0], CommonConfig.JobTrialFreeReward[1], "职业试炼");
            player.Daily.SetInt("p31", times + 1);
            return await ResponseUtil.SuccessTask();
        }
    }
}
