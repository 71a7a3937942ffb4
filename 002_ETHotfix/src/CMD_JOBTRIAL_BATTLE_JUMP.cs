/*
 * Validates a job trial skip-battle request against server state, then replays the battle on the
 * server via BattleHelper.StartJumpBattle. The job type must match the current battle type, and
 * the level must be one past the cleared level. Attempts must remain, and the client seed must
 * equal the seed stored when the battle was added. Any mismatch returns an error before the battle
 * runs.
 */
using System;
using ETModel;

namespace ETHotfix
{
    //战斗秒过
    public class CMD_JOBTRIAL_BATTLE_JUMP : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return (ushort)OperateCode.JobTrialBattleJump;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // Unlock 160 gates job trial here, as in the battle-over and free-reward commands.
            if (!player.IsUnlock(160))
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);

            int jobType = args.QueryInt(PlayerKey.JT);
            if (jobType != player.JobTrialInfo.GetBattleType())
                return ResponseUtil.CommonError(CommonTipsDesc.JobTrial_BattleChange);

            int level = args.QueryInt(PlayerKey.Lv);
            if (level != player.JobTrialInfo.GetBattleLevel(jobType) + 1)
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);

            //次数验证
            if (player.JobTrialInfo.BattleCount <= 0)
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);

            long clientSeed = args.QueryLong(PlayerKey.Seed);
            var battleType = BattleType.JobTrial;//职业试炼战斗id
            if (clientSeed != player.GetBattleSeed(battleType))
                return ResponseUtil.CommonError(CommonTipsDesc.Battle_NotMatch);
            DData response = new DData();
            //战斗重放
            DData error = await BattleHelper.StartJumpBattle(battleType, player, args, response);
            if (error != null)
                return error;
            return response;
        }
    }
}
