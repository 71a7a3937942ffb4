/*
 * Handler for "p11" records. Before a write, the data under ParamKey.GetParam(5) is replaced by
 * what BattleRecordSystem.RecordZoneDan returns for this mailbox, and then the base write stores
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public class ZoneDanRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p11";
            }
        }

        public override ETTask<long> WriteAsync(string type, string mailbox, DData data)
        {
            string bkey = ParamKey.GetParam(5);
            data.Set(bkey, BattleRecordSystem.RecordZoneDan(SingleComponent<BattleRecordComponent>.Instance, mailbox, data.QueryData(bkey)));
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
