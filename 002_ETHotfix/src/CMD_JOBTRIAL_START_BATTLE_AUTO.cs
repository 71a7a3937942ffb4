/*
 * Starts and resolves a job trial battle in one request. It runs the same checks and battle
 * registration as the normal start command. It then writes the job's boss chapter and the new seed
 * into args and replays the battle on the server with StartJumpBattle. The outcome is read from
 * the stored battle record, which is removed before settling. A win applies the same attempt,
 * level, rank and reward steps as the battle-over command and returns bonus progress. A loss
 * returns only the win flag.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class CMD_JOBTRIAL_START_BATTLE_AUTO : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return (ushort)OperateCode.JobTrialStartBattleAuto;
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

            //Boss章节
            int chapter = 0;
            // Job types 1 to 4 map to chapters 300000, 320000, 340000 and 360000, 20000 apart; any
            // other type leaves chapter 0.
            switch (jobType)
            {
                case 1:
                    chapter = 300000;
                    break;
                case 2:
                    chapter = 320000;
                    break;
                case 3:
                    chapter = 340000;
                    break;
                case 4:
                    chapter = 360000;
                    break;
            }

            // Chapter and seed are written into args, which StartJumpBattle receives, the same
            // place the skip command carries the client seed.
            args.SetInt(PlayerKey.Chapter, chapter);

            args.SetLong(PlayerKey.Seed, seed);
            //战斗
            DData error = await BattleHelper.StartJumpBattle(battleType, player, args, response);
            // Any battle error is reported as the generic Battle_Error string rather than the
            // helper's own error data.
            if (error != null)
                return ResponseUtil.CommonError("Battle_Error");
            //战斗记录
            DData record = player.GetBattleDb(battleType);
            // A missing record after the replay also fails with Battle_Error.
            if (record == null)
                return ResponseUtil.CommonError("Battle_Error");
            bool isWin = record.QueryBoolean(BattleKey.IS_WIN);
            player.RemoveBattle(battleType);//先移除了回放种子
            DData succ = new DData();
            if (isWin)
            {
                // Losing leaves attempts and level unchanged and returns no bonus data.
                player.JobTrialInfo.BattleCount -= 1;
                //改变职业试炼层数
                player.JobTrialInfo.AddBattleLevel(jobType);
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
                await Api.Rank.TryInsertAsync(37, player.Guid, player.JobTrialInfo.JobLevel1 + player.JobTrialInfo.JobLevel2 + player.JobTrialInfo.JobLevel3 + player.JobTrialInfo.JobLevel4);
                //then give bouns
                var bonus = JobTrialInfoExtension.GetBattleReward(jobType, level);
                //防止回调
                player.GiveBonus(bonus, "职业试炼", 101);
                //回传宝箱进度
                DData dd = player.Role.ExportBonus();
                succ.Set(PlayerKey.Bonus, dd);
                succ.Set(PlayerKey.IsWin, true);
                return succ;
            }
            succ.Set(PlayerKey.IsWin, false);
            return succ;
        }
    }
}
