/*
 * Claims, in one request, every daily activity reward tier the player has reached but not yet
 * claimed. Each tier config is checked against its claimed flag and against Daily.Active.
 * Qualifying tiers are marked claimed, and their bonuses are collected into one list and given
 * together. The last tier can also add a diamond grant based on a profit value.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CMD_TASK_DAILY_ACTIVE : RoleCommand
    {
        public override ushort GetMsgID() => 6072;
        
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // The unlock check with id 2 gates this command, as it does the daily and main task
            // reward commands.
            if (!player.IsUnlock(2))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }
            
            List<BonusInfo> BonusList = new List<BonusInfo>();
            
            var configs = Game.Scene.GetComponent<ConfigComponent>().GetAll(typeof(TaskDailyRewardConfig));
            foreach (IConfig item in configs)
            {
                TaskDailyRewardConfig config = item as TaskDailyRewardConfig;
                //奖励处理
                if (player.Role.IsDailyActiveBonus(config.Id))
                {
                    continue;
                }
                // A tier qualifies only once the day's activity reaches its Require value.
                if (player.Role.Daily.Active < config.Require)
                {
                    continue;
                }
                // The tier is marked claimed as soon as it qualifies, so a later request skips it.
                player.Role.SetDailyActiveBonus(config.Id);
                BonusList.AddRange(config.GetBonusInfos());
                BonusList.AddRange(config.GetAppendBonus(player)); 
                
                //全部完成奖励
                if (!config.IsLast)  continue;
                // This runs only for the last tier: a positive DailyTaskFinalDiamond profit is
                // granted at once through Role.GiveBonus, apart from BonusList.
                int diamond = player.GetProfitInt("DailyTaskFinalDiamond");
                if (diamond > 0)
                {
                    player.Role.GiveBonus(ItemType.Diamond, diamond, "每日活跃", 3);
                    player.Role.AddArtifactMsg("DailyTaskFinalDiamond");
                }
            }

            // If no bonus was collected, the request fails with Data_Error.
            if (BonusList.Count == 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // All collected tier bonuses are granted in a single call with one reason string.
            player.GiveBonus(BonusList, "每日活跃");
            return ResponseUtil.Success;
        }
    }
}
