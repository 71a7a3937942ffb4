/*
 * Starts a job trial battle. After checking job type, next level and remaining attempts, it
 * generates a seed, returns it to the client and registers the battle under that seed. The skip
 * and settle commands later check against this registered battle. A level whose battle id array
 * has at most one entry uses the single JobTrial team. Otherwise, the player defends with
 * JobTrialD and attacks with a separate JobTrialA team.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_JOBTRIAL_START_BATTLE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return (ushort)OperateCode.JobTrialStartBattle;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int jobType = args.QueryInt(PlayerKey.JT);
            if (jobType != player.JobTrialInfo.GetBattleType())
                return ResponseUtil.CommonError(CommonTipsDesc.JobTrial_BattleChange);

            int level = args.QueryInt(PlayerKey.Lv);
            if (level != player.JobTrialInfo.GetBattleLevel(jobType) + 1)
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);

            //次数验证
            if (player.JobTrialInfo.BattleCount <= 0)
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);

            DData response = new DData();

            // The seed is stored with the battle, so the skip command can match the client's seed
            // against it.
            long seed = IdGenerater.GenerateId();
            response.Set(PlayerKey.Seed, seed);
            var battleType = BattleType.JobTrial;//职业试炼战斗id

            var battleId = JobTrialInfoExtension.GetBattleId(jobType, level);

            if (battleId.Length <= 1)
            {
                player.AddBattle(battleType, seed, TeamType.JobTrial, true);
            }
            else
            {
                //防守玩家　防守一般单位
                player.AddBattle(battleType, seed, TeamType.JobTrialD, true);
                //进攻方 几个区域 几个英雄 存储一起 不同关卡 英雄不同
                player.AddBattleTeam(battleType, BattleCamp.Player, TeamType.JobTrialA, true);
            }

            return response;
        }
    }
}
