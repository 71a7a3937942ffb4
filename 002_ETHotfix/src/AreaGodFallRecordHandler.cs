/*
 * Handler for "p22" records. Before a write, the data under ParamKey.GetParam(5) is replaced by
 * what BattleRecordSystem.RecordAreaGodFall returns for this mailbox. On restore, the stored name
 * is refreshed from the guid under ParamKey.GetParam(4).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public class AreaGodFallRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p22";
            }
        }

        public override ETTask<long> WriteAsync(string type, string mailbox, DData data)
        {
            string bkey = ParamKey.GetParam(5);
            data.Set(bkey, BattleRecordSystem.RecordAreaGodFall(SingleComponent<BattleRecordComponent>.Instance, mailbox, data.QueryData(bkey)));
            return base.WriteAsync(type, mailbox, data);
        }

        public override async ETTask<DData> Restore(Dictionary<string, string> datas)
        {
            DData result = new DData(datas.Count);
            foreach (var item in datas)
            {
                DData raw = DData.FromRedis(item.Value);
                string his_guid = raw.QueryString(ParamKey.GetParam(4), null);
                // Names are fetched one entry at a time; a null or empty name keeps the value
                // already stored under ParamKey.GetParam(0).
                string his_name = await Api.Figure.GetNameAsync(his_guid);
                if (!string.IsNullOrEmpty(his_name))
                {
                    raw.Set(ParamKey.GetParam(0), his_name);
                }

                result.Set(item.Key, raw);
            }
            await ETTask.CompletedTask;
            return result;
        }
    }
}
