/*
 * Handler for "p1" records. Before a write, one entry is replaced by what
 * BattleRecordSystem.RecordLadder returns for this mailbox. On restore, the stored name is
 * refreshed from the guid under ParamKey.GetParam(4).
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class LadderRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p1";
            }
        }

        public override ETTask<long> WriteAsync(string type, string mailbox, DData data)
        {
            // The key depends on the entry count: a DData with 10 entries uses
            // ParamKey.GetParam(6), so adding or removing fields moves the key.
            string bkey = ParamKey.GetParam(data.Count - 4);
            data.Set(bkey, BattleRecordSystem.RecordLadder(SingleComponent<BattleRecordComponent>.Instance, mailbox, data.QueryData(bkey)));
            return base.WriteAsync(type, mailbox, data);
        }


        public override async ETTask<DData> Restore(Dictionary<string, string> datas)
        {
            DData result = new DData(datas.Count);
            foreach (var item in datas)
            {
                DData raw = DData.FromRedis(item.Value);
                string his_guid = raw.QueryString(ParamKey.GetParam(4), null);
                // Lookups run one entry at a time; a null or empty name keeps the value stored
                // under ParamKey.GetParam(0).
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
