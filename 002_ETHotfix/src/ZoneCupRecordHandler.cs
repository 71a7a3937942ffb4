/*
 * Handler for "p19" records. Writes fold two fields into one record built by
 * BattleRecordSystem.RecordZoneCup. CleanupAsync deletes stored entries whose "p0" value differs
 * from the start time of CupMatchComponent's timer.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class ZoneCupRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p19";
            }
        }

        public override ETTask<long> WriteAsync(string type, string mailbox, DData data)
        {
            string bkey = ParamKey.GetParam(10), ckey = ParamKey.GetParam(11);
            // The two fields are used only when both are present: they are wrapped as "lhs" and
            // "rhs", removed, and the record is stored under ParamKey.GetParam(13). If either is
            // missing, the data is written unchanged.
            if (data.ContainsKey(bkey) && data.ContainsKey(ckey))
            {
                DData ddata = new DData("lhs", data.Query(bkey), "rhs", data.Query(ckey));
                data.Remove(bkey);
                data.Remove(ckey);
                data.Set(ParamKey.GetParam(13), BattleRecordSystem.RecordZoneCup(SingleComponent<BattleRecordComponent>.Instance, mailbox, ddata));
            }

            return base.WriteAsync(type, mailbox, data);
        }

        public override async ETTask<bool> CleanupAsync(string type, string mailbox)
        {
            // Reads the whole mailbox from version 0 and decodes it with the base FromRedis
            // Restore.
            RedisMailData redisdata = await MB.ReadRangeAsync(mailbox, 0);
            if (redisdata.Datas != null && redisdata.Datas.Count > 0)
            {
                long version = SingleComponent<CupMatchComponent>.Instance.Timer.StartTime;
                DData datas = await Restore(redisdata.Datas);
                List<string> toremove = null;
                foreach (var item in datas.Keys)
                {
                    DData data = datas.QueryData(item);
                    // Entries that are not DData are skipped. An entry lacking "p0" counts as 0
                    // and is removed unless the start time is also 0. The method returns true only
                    // when a delete was issued.
                    if (null != data && data.QueryLong("p0", 0) != version)
                    {
                        if (null == toremove)
                        {
                            toremove = new List<string>();
                        }
                        toremove.Add(item);
                    }
                }
                if (null != toremove)
                {
                    await MB.DeleteMultiAsync(mailbox, toremove);
                    return true;
                }
            }
            return false;
        }
    }
}
