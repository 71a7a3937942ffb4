/*
 * Settles every completed, unclaimed daily task in one pass. Each such task is marked claimed, its
 * Active value is added to the role's daily activity, and a FinishDailyTask global attribute
 * record is added. The command returns an empty DData.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_TASK_DAILY_REWARD : RoleCommand
    {
        public override ushort GetMsgID() => 6071;
        
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData data = new DData();
            
            int taskId = args.QueryInt("id", 0);

            if (!player.IsUnlock(2))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }
            
            IConfig[] configs = TaskDailyConfigCategory.Instance.GetAll();
            foreach (TaskDailyConfig config in configs)
            {
                // Null entries in the config table are skipped.
                if (config == null)
                {
                    continue;
                }
                if (player.Role.IsDailyTaskBonus(config.Type))
                {
                    continue;
                }

                // Progress is tracked per task type and must reach the config's Value before the
                // task pays out.
                int prog = player.Role.GetDailyTaskProg(config.Type);
                if (prog < config.Value)
                {
                    continue;
                }
                //奖励处理
                player.Role.SetDailyTaskBonus(config.Type);
                // Each settled task adds its Active value to the role's daily activity total.
                player.Role.AddDailyActive(config.Active);
                //每日任务完成
                player.AddGlobalAttrRecord(GlobalAttrRequire.FinishDailyTask, 1);
            }
            return  data;
        }
    }
}
