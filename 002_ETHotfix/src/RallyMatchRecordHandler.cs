/*
 * Handler for "p12" records. Before a write, one entry is replaced by what
 * BattleRecordSystem.RecordRallyMatch returns. On restore, the name, icon and frame are refreshed
 * for the guid stored under ParamKey.GetParam(4).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public class RallyMatchRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p12";
            }
        }

        public override ETTask<long> WriteAsync(string type, string mailbox, DData data)
        {
            // The key depends on the entry count: a DData with 12 entries uses
            // ParamKey.GetParam(9).
            string bkey = ParamKey.GetParam(data.Count - 3);
            data.Set(bkey, BattleRecordSystem.RecordRallyMatch(SingleComponent<BattleRecordComponent>.Instance, mailbox, data.QueryData(bkey)));
            return base.WriteAsync(type, mailbox, data);
        }

        public override async ETTask<DData> Restore(Dictionary<string, string> datas)
        {
            DData result = new DData(datas.Count);
            foreach (var item in datas)
            {
                DData raw = DData.FromRedis(item.Value);
                string his_guid = raw.QueryString(ParamKey.GetParam(4), null);
                string his_name = await Api.Figure.GetNameAsync(his_guid);
                if (!string.IsNullOrEmpty(his_name))
                {
                    raw.Set(ParamKey.GetParam(0), his_name);
                }

                // Icon and frame are set to whatever the lookup returns, while the name is
                // replaced only when non-empty; the three lookups run in turn for each entry.
                int icon = await Api.Figure.GetIconAsync(his_guid);
                raw.Set(ParamKey.GetParam(9), icon);

                int frame = await Api.Figure.GetFrameAsync(his_guid);
                raw.Set(ParamKey.GetParam(10), frame);

                result.Set(item.Key, raw);
            }
            await ETTask.CompletedTask;
            return result;
        }
    }

}
