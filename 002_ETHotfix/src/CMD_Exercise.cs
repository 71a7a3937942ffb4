/*
 * Serves a time-limited exercise battle activity in three steps: the client asks for a battle
 * seed, reports the battle result, then claims reward tiers. Every command first requires the
 * ExerciseDouble theme to exist and be open, then resolves the requested config id, answering
 * Activity_Expired or Data_Error when either fails. A win on an unlocked config pays its bonuses
 * once, marks it cleared on the profile and adds a task record. A reward claim pays only when the
 * count and max filled in by GetExerciseReceive are equal.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 请求演习战斗种子
    /// </summary>
    public class CMD_EXERCISE_TRY_BATTLE : RoleCommand
    {
        public override ushort GetMsgID() { return 6600; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            Theme theme = player.Role.GetThemeByType(ThemeType.ExerciseDouble);
            if (theme == null || !theme.IsOpening())
                return ResponseUtil.CommonError("Activity_Expired");

            int configId = args.QueryInt("configId", 0);
            ExerciseDataConfig config = ExerciseDataConfigCategory.Instance.Get(configId);
            if (config == null)
                return ResponseUtil.CommonError("Data_Error");

            // The seed comes from IdGenerater and is returned as is, without being stored here.
            long seed = IdGenerater.GenerateId();

            return new DData("seed", seed);
        }
    }

    public class CMD_EXERCISE_BATTLE_OVER : RoleCommand
    {
        public override ushort GetMsgID() { return 6601; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            Theme theme = player.Role.GetThemeByType(ThemeType.ExerciseDouble);
            if (theme == null || !theme.IsOpening())
                return ResponseUtil.CommonError("Activity_Expired");

            int configId = args.QueryInt("configId", 0);
            ExerciseDataConfig config = ExerciseDataConfigCategory.Instance.Get(configId);
            if (config == null)
                return ResponseUtil.CommonError("Data_Error");

            bool isWin = args.QueryBoolean("isWin", false);

            if (isWin)
            {
                // A win on a config already marked cleared answers Success with no payout, so
                // repeating the report cannot pay twice.
                if (player.IsExercise(configId))
                    return ResponseUtil.Success;

                // A config that is still locked also answers Success rather than an error, and
                // nothing is granted or recorded.
                if (!config.CheckUnlock(player))
                    return ResponseUtil.Success;

                List<BonusInfo> bonusInfos = config.GetBonusInfos();
                for (int i = 0; i < bonusInfos.Count; i++)
                {
                    player.GiveBonus(bonusInfos[i].ClassId, bonusInfos[i].Amount, "战斗演习", 1);
                }

                // The cleared flag is set after the bonuses are paid, and the IsExercise check
                // above reads it on later wins.
                player.Profile.SetExercise(config.Id, true);

                player.Role.AddTaskRecord(1093, config.Id);
            }

            // Logged for wins and losses alike, including wins that paid nothing.
            DA.LogExercise(player.Role, config.Type, config.Level, config.Id, isWin);

            return ResponseUtil.Success;
        }
    }

    public class CMD_EXERCISE_GER_REWARD : RoleCommand
    {
        public override ushort GetMsgID() { return 6602; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            Theme theme = player.Role.GetThemeByType(ThemeType.ExerciseDouble);
            if (theme == null || !theme.IsOpening())
                return ResponseUtil.CommonError("Activity_Expired");

            int configId = args.QueryInt("configId", 0);
            ExerciseRewardConfig config = ExerciseRewardConfigCategory.Instance.Get(configId);
            if (config == null)
                return ResponseUtil.CommonError("Data_Error");

            // A reward already claimed skips straight to Success.
            if (!player.IsExerciseReward(config.Id))
            {
                int count = 0;
                int max = 0;
                player.GetExerciseReceive(config, ref count, ref max);

                // The reward pays only when count equals max, for example 5 of 5. An unmet count
                // still answers Success, and the reward stays unclaimed.
                if (count == max)
                {
                    List<BonusInfo> bonusInfos = config.GetBonusInfos();
                    for (int i = 0; i < bonusInfos.Count; i++)
                    {
                        player.GiveBonus(bonusInfos[i].ClassId, bonusInfos[i].Amount, "战斗演习", 0);
                    }

                    player.Profile.SetExerciseReward(config.Id, true);
                }
            }

            return ResponseUtil.Success;
        }
    }
}
