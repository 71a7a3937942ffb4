/*
 * Claims the next step of one main task line. The role's stored level for that type indexes the
 * list of configs for the type. When progress reaches CondValue, the level is advanced first, and
 * then gold, diamond and the Other pairs are granted.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CMD_TASK_MAIN_REWARD : RoleCommand
    {
        public override ushort GetMsgID() => 6073;
        
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int mainType = args.QueryInt("type", 0);

            if (!player.IsUnlock(2))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }
            
            List<TaskMainConfig> configs = TaskMainConfigCategory.Instance.GetMainTaskConfigs(mainType);
            // The level is the index of the next unclaimed config; e.g. level 2 with 5 configs
            // claims configs[2], and level 5 means the line is finished.
            int nextLv = player.Role.Task.GetTaskLevel(mainType);
            if (nextLv >= configs.Count)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            TaskMainConfig config = configs[nextLv];
            if (config == null) 
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            //检查完成性
            int value = player.Role.GetTaskProg(mainType, config.Value2);
            if (value < config.CondValue)
            {
                return ResponseUtil.CommonError("Task_NotFinish");
            }
            
            // The level is advanced before any reward is given.
            player.Role.Task.SetTaskLevel(mainType, nextLv + 1);
            //给予奖励
            if (config.Gold > 0)
            {
                player.GiveBonus(ItemType.Gold, config.Gold, "主线任务");
            }

            if (config.Diamond > 0)
            {
                player.GiveBonus(ItemType.Diamond, config.Diamond, "主线任务");
            }

            // Other is a flat list of id,count pairs; e.g. {101,3,205,1} grants 3 of item 101 and
            // 1 of item 205, and an odd trailing entry is skipped by the check below.
            for (int i = 0; i < config.Other.Length; i+=2)
            {
                if (i == config.Other.Length - 1)
                {
                    break;
                }

                int id = config.Other[i];
                int num = config.Other[i+1];
                player.GiveBonus(id, num, "主线任务");
            }
            
            // Record 1042 is added for every main type except 11.
            if (config.MainType != 11)
            {
                player.AddRecord(1042, 1);
            }
            return ResponseUtil.Success;
        }
    }
}
