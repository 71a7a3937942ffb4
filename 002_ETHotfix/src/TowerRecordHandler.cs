/*
 * Handler for "p2" records whose restore builds each entry with new DData from the raw string
 * instead of DData.FromRedis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public class TowerRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p2";
            }
        }

        public override async ETTask<DData> Restore(Dictionary<string, string> datas)
        {
            DData result = new DData(datas.Count);
            foreach (var item in datas)
            {
                DData rawdata = new DData(item.Value);
                // Only a non-empty string under ParamKey.GetParam(2) is decoded again with
                // DData.FromRedisX; otherwise the entry stays as parsed.
                string redisdata = rawdata.QueryString(ParamKey.GetParam(2), null);
                if (!string.IsNullOrEmpty(redisdata))
                {
                    rawdata.Set(ParamKey.GetParam(2), DData.FromRedisX(redisdata));
                }

                result.Set(item.Key, rawdata);
            }
            await ETTask.CompletedTask;
            return result;
        }


    }

}
