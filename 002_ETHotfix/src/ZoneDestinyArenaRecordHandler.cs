/*
 * Handler for "p25" records. Before a write, the data under ParamKey.GetParam(5) is replaced by
 * what BattleRecordSystem.RecordZoneDestinyArena returns for this mailbox and version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public class ZoneDestinyArenaRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p25";
            }
        }

        public override ETTask<long> WriteAsync(string type, string mailbox, DData data)
        {
            string bkey = ParamKey.GetParam(5);
            // The version under ParamKey.GetParam(17) defaults to 0 when absent and is passed
            // along with the battle data.
            long version = data.QueryLong(ParamKey.GetParam(17), 0L);
            data.Set(bkey, BattleRecordSystem.RecordZoneDestinyArena(SingleComponent<BattleRecordComponent>.Instance, mailbox, data.QueryData(bkey), version));
            return base.WriteAsync(type, mailbox, data);
        }


        public override async ETTask<DData> Restore(Dictionary<string, string> datas)
        {
            // Decodes each value with DData.FromRedis and does no lookups, the same steps as the
            // base Restore.
            DData result = new DData(datas.Count);
            foreach (var item in datas)
            {
                DData data = DData.FromRedis(item.Value);

                result.Set(item.Key, data);
            }
            await ETTask.CompletedTask;
            return result;
        }
    }

}
