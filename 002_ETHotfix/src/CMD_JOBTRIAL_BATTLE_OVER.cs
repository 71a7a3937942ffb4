/*
 * Settles a job trial battle reported by the client, whether won or lost. It runs the same unlock,
 * battle-type, level and attempt checks as the other job trial commands. It then uses the stored
 * battle record if the client says it skipped, or verifies the battle via
 * BattleHelper.QueryBattleAuto. The report is rejected if no record exists or if the record's win
 * flag differs from the client's. The stored battle is then removed. A win spends one attempt,
 * raises the level, updates the per-job and total rank boards and gives the level reward. The
 * success response carries the exported bonus progress and the win flag.
 */
using System;
using ETModel;

namespace ETHotfix
{
    //战斗结束 战斗胜负都将调用
    public class CMD_JOBTRIAL_BATTLE_OVER : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return (ushort)OperateCode.JobTrialBatterOver;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            bool isWin = args.QueryBoolean(PlayerKey.IsWin);

            int chapter = args.QueryInt(PlayerKey.Chapter);

            int level = args.QueryInt(PlayerKey.Lv);

            if (!player.IsUnlock(160))
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);

            int jobType = args.QueryInt(PlayerKey.JT);
            if (jobType != player.JobTrialInfo.GetBattleType())
                return ResponseUtil.CommonError(CommonTipsDesc.JobTrial_BattleChange);

            if (level != player.JobTrialInfo.GetBattleLevel(jobType) + 1)
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);

            //次数验证
            if (player.JobTrialInfo.BattleCount <= 0)
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);

            BattleType battleType = BattleType.JobTrial;

            bool isJump = args.QueryBoolean(PlayerKey.IsJump);
            //获得战报
            DData record = isJump ? player.GetBattleDb(battleType) : null;
            // Without a stored record (not a skip, or none saved), the battle is checked by
            // QueryBattleAuto. A result that isn't a success is returned as the error.
            if (record == null)
            {
                record = await BattleHelper.QueryBattleAuto(battleType, player, args, BattleCheckKind.Default);
                if (record != null && !ErrType.IsSuccess(record))
                    return player.CommonError(battleType, record);
            }

            //防止　伪造　不作死不会死
            if (record == null || record.QueryBoolean(BattleKey.IS_WIN) != isWin)
                return player.CommonError(battleType, CommonTipsDesc.Battle_NotMatch);
            //删除战斗
            player.RemoveBattle(battleType);
            DData response = new DData();

            if (isWin)
            {
                // Attempts are spent only on a win; a loss removes the battle but keeps the
                // attempt count and level.
                player.JobTrialInfo.BattleCount -= 1;
                //改变职业试炼层数
                player.JobTrialInfo.AddBattleLevel(jobType);
                // Job types 1 to 4 post their own level to boards 38 to 41; any other job type
                // only updates the total board.
                switch (jobType)
                {
                    case 1:
                        await Api.Rank.TryInsertAsync(38, player.Guid, player.JobTrialInfo.JobLevel1);
                        break;
                    case 2:
                        await Api.Rank.TryInsertAsync(39, player.Guid, player.JobTrialInfo.JobLevel2);
                        break;
                    case 3:
                        await Api.Rank.TryInsertAsync(40, player.Guid, player.JobTrialInfo.JobLevel3);
                        break;
                    case 4:
                        await Api.Rank.TryInsertAsync(41, player.Guid, player.JobTrialInfo.JobLevel4);
                        break;
                }
                // Board 37 gets the sum of all four job levels, e.g. 5+3+0+2 = 10.
                await Api.Rank.TryInsertAsync(37, player.Guid, player.JobTrialInfo.JobLevel1 + player.JobTrialInfo.JobLevel2 + player.JobTrialInfo.JobLevel3 + player.JobTrialInfo.JobLevel4);
                //then give bouns
                var bonus = JobTrialInfoExtension.GetBattleReward(jobType, level);
                player.GiveBonus(bonus, "职业试炼");
            }
            //回传宝箱进度
            DData dd = player.Role.ExportBonus();
            // Bonus progress is exported after a loss too, so the client gets it on both outcomes.
            response.Set(PlayerKey.Bonus, dd);
            response.Set(PlayerKey.IsWin, isWin);
            return response;
        }
    }
}
