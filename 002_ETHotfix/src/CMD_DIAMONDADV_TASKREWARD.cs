/*
 * Claims Diamond Adventure task rewards for the ids in "id". A task qualifies once its progress
 * reaches NeedValue and its type's recorded reward level is below the task's Level. Unknown ids
 * are skipped, and the call always returns success.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// 钻石大冒险-领取任务奖励
    /// </summary>
    public class CMD_DIAMONDADV_TASKREWARD : RoleCommand
    {
        public override ushort GetMsgID() => 7505;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // 领取任务奖励
            var taskIds = args.QueryIntList("id");
            if (taskIds != null && taskIds.Count > 0)
            {
                foreach (var id in taskIds)
                {
                    var config = DiamondAdventureTaskConfigCategory.Instance.Get(id);
                    if (config == null)
                        continue;

                    // 能领取
                    int value = player.DiamondAdventure.GetTaskValue(config.TaskType);
                    int needValue = config.NeedValue;
                    // Progress above the target is clamped. Example: progress 7 with NeedValue 5
                    // becomes 5 and passes the equality test below.
                    if (value > needValue)
                    {
                        value = needValue;
                    }
                    // Only one reward level is stored per task type. Once it reaches config.Level,
                    // the same id is refused, including a duplicate later in the list.
                    if (value == needValue && player.DiamondAdventure.GetTaskRewardValue(config.TaskType) < config.Level)
                    {
                        List<BonusInfo> lst = config.GetBonusInfos();
                        for (int i = 0; i < lst.Count; i++)
                        {
                            player.GiveBonus(lst[i].Type, lst[i].ClassId, lst[i].Amount, LogPath.DiamondAdventure.AsString());
                        }

                        player.DiamondAdventure.SetTaskRewardValue(config.TaskType, config.Level);
                    }
                }
            }

            return await ResponseUtil.SuccessTask();
        }
    }
}
