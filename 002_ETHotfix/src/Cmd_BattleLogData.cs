/*
 * Reads battle log data held by the BattleLogDataComponent singleton. It can fetch one entity by
 * index, one team log by index with optional removal after reading, or several team logs at once.
 * Empty team results are reported as Data_Expired.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix {
    /// <summary>
    /// 战斗日志数据-记录实体数据
    /// </summary>
    public class CMD_BATTLELOGDATA_GET: RoleCommand {
        public override ushort GetMsgID() {
            return 3160;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            string key = args.QueryString("index");
            
            // This command returns whatever the lookup yields, without the expiry check the team
            // commands apply.
            var data = await BattleLogDataSystem.GetEntityDataAsync(SingleComponent<BattleLogDataComponent>.Instance, key);
            var entity = data;

            DData result = new DData();
            result.SetData("entity", entity);
            return result;
        }
    }
    
    /// <summary>
    /// 战斗日志数据-取编队数据
    /// </summary>
    public class CMD_BATTLELOGDATA_GETTEAM: RoleCommand {
        public override ushort GetMsgID() {
            return 3161;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            string index = args.QueryString("index");
            bool isOnce = args.QueryBoolean("isOnce");
            
            var data = await BattleLogDataSystem.GetLogAsync(SingleComponent<BattleLogDataComponent>.Instance, index);
            //如果是一次性的，就立刻移除缓存数据
            if (isOnce) {
                await BattleLogDataSystem.RemoveAsync(SingleComponent<BattleLogDataComponent>.Instance, index);
            }

            if (data == null || data.Count <= 0) {
                return ResponseUtil.CommonError("Data_Expired");
            }

            DData result = new DData();
            result.SetData("log", data);
            return result;
        }
    }
    
    /// <summary>
    /// 战斗日志数据-获取多个编队
    /// </summary>
    public class CMD_BATTLELOGDATA_GETTEAMS: RoleCommand {
        public override ushort GetMsgID() {
            return 3162;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            List<string> indexs = args.QueryStringList ("indexs", false);

            var logs = await BattleLogDataSystem.GetLogsAsync(SingleComponent<BattleLogDataComponent>.Instance, indexs);

            // Only a null or empty result is reported as expired; anything else is returned under
            // logs.
            if (logs == null || logs.Count <= 0) {
                return ResponseUtil.CommonError("Data_Expired");
            }

            DData result = new DData ();
            result.Set("logs", logs);
            return result;
        }
    }
}
