/*
 * Manages gift codes in the global Redis. On load, the master center server writes each non-shared
 * gift config into the gift_data hash and inserts not-yet-loaded codes from a per-channel text
 * file into gift_code, while every server rebuilds its channel handler table by reflection.
 * Redemption runs the RedisLua_GiftCode script over those two hashes and a per-player history
 * hash, then maps the script's numeric error to a message key. Channel-code redemption skips Redis
 * and delegates to the handler registered under hive.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class GiftCodeComponentSystem
    {
        /// <summary>
        /// Split separators for the code file; with RemoveEmptyEntries, both LF and CRLF files
        /// yield one code per line.
        /// </summary>
        private static readonly char[] Lines = {'\n', '\r'};
        
        private static readonly string KeyGiftCode = "gift_code";
        
        private static readonly string KeyGiftData = "gift_data";
        
        /// <summary>
        /// Order matters: the Lua script reads gift_data as KEYS[1] and gift_code as KEYS[2].
        /// </summary>
        private static readonly string[] GiftKeys = {KeyGiftData, KeyGiftCode};


        public static void Load(this GiftCodeComponent self)
        {
            // Only the master center server seeds Redis; that seeding is not awaited while the
            // channel table is built.
            if (App.Config.CenterServer.IsMaster)
            {
                self.LoadAsync().Coroutine();
            }

            // Cleared first because Load runs again on reload, and the table is rebuilt from
            // scratch each time.
            self.Channels.Clear();

            var subChannels = Game.EventSystem.GetSubclass(typeof(GiftCodeComponent.IGiftCodeChannel));
            foreach (var subChannel in subChannels)
            {
                // Each type found is created through its parameterless constructor and registered
                // under its own Channel value.
                var channel = System.Activator.CreateInstance(subChannel) as GiftCodeComponent.IGiftCodeChannel;
                self.Channels.Add(channel.Channel, channel);
            }
        }

        /// <summary>
        /// Seeds all gift configs concurrently and waits until every one has finished.
        /// </summary>
        private static async ETVoid LoadAsync(this GiftCodeComponent self)
        {
            using (var task = MultiTask.Create())
            {
                foreach (var giftCfg in GiftCodeConfigCategory.Instance.Values)
                {
                    task.Add(LoadFromCfgAsync(giftCfg));
                }

                await task.Run();
            }
        }

        /// <summary>
        /// The total stored in the previous JSON is treated as the number of codes already
        /// inserted, so raising Amount appends only the new lines. For example, an old total of
        /// 100, a new total of 150 and a 200-line file insert codes at indexes 100 through 149.
        /// </summary>
        private static async ETTask LoadFromCfgAsync(GiftCodeConfig config)
        {
            // 共用型不进行数据更新
            if (config.IsShare) return;
            
            // 转换配置数据为json数据
            var data = BuildData(config);

            // 将数据json化
            var content = Serializer.JsonText.Serialize(data, false);

            // 查询redis中是否已经存入该数据
            var type = config.Id.ToString();
            var oldContent = await Redis.GLOBAL.GetHashAsync(KeyGiftData, type);
            // Identical JSON means nothing changed, so neither the data nor any codes are
            // rewritten.
            if (content == oldContent)
            {
                return;
            }
            
            var count = 0;
            var total = data.QueryInt("total", 0);
            // 如果数据变更且已经存在旧数据则获取已经生成的数量
            if (!string.IsNullOrEmpty(oldContent))
            {
                var oldData = DData.RestoreJson(oldContent);
                count = oldData.QueryInt("total", 0);
            }
            
            // 更新数据
            await Redis.GLOBAL.SetHashAsync(KeyGiftData, type, content);
            Log.Info($"成功更新{config.Name}礼包数据。");
            // Lowering Amount below the earlier total inserts nothing and leaves the codes already
            // inserted in place.
            if (count < total)
            {
                // 创建礼包码
                // 需要生成的数量大于已经生成的数量则生成剩余的数量的礼包码
                oldContent = ConfigHelper.GetText($"Cluster/GiftCode/{App.Options.Channel}/{type}", ".txt");
                if (!string.IsNullOrEmpty(oldContent))
                {
                    var codes = oldContent.Split(Lines, System.StringSplitOptions.RemoveEmptyEntries);
                    // Capped by the number of lines in the file; for example, a total of 150 with
                    // 120 lines gives 120, and the check below may then find nothing left to add.
                    total = System.Math.Min(total, codes.Length);
                    if (count < total)
                    {
                        // Every new code maps to the same JSON holding the config id under t,
                        // which the script uses to find the gift data; no use count c is set, so
                        // the script starts it at 0.
                        var statusData = new DData("t", type);
                        var uploadData = DData.SaveJson(statusData);
                        var values = new Dictionary<string, string>(total - count);
                        for (var i = count; i < total; ++i)
                        {
                            values[codes[i]] = uploadData;
                        }
                        await Redis.GLOBAL.SetMultiHashAsync(KeyGiftCode, values);
                        Log.Info($"成功插入{total - count}个{config.Name}礼包码。");
                    }
                }
            }
        }

        /// <summary>
        /// Builds the JSON object the Lua script checks: optional opentime and deadline converted
        /// by the game clock, limit and times, optional channel and group lists split on commas,
        /// and total.
        /// </summary>
        private static DData BuildData(GiftCodeConfig config)
        {
            DData data = new DData();
            data.Set("name", config.Name);
            var str = config.OpenTime;
            if (!string.IsNullOrEmpty(str))
            {
                data.Set("opentime", DateMgr.Game.GetTime(str));
            }
            str = config.CloseTime;
            if (!string.IsNullOrEmpty(str))
            {
                data.Set("deadline", DateMgr.Game.GetTime(str));
            }

            var i = config.Limit;
            // A zero in the config becomes 1 here, so a code defaults to one use and a player to
            // one exchange per type; the script enforces only values above 0.
            data.Set("limit", i == 0 ? 1 : i);

            i = config.Times;
            data.Set("times", i == 0 ? 1 : i);

            str = config.Channel;
            if (!string.IsNullOrEmpty(str))
            {
                data.Set("channel", str.Split(new char[] {','}, System.StringSplitOptions.RemoveEmptyEntries));
            }

            str = config.Group;
            if (!string.IsNullOrEmpty(str))
            {
                data.Set("group", str.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
            }

            data.Set("total", config.Amount);
            return data;
        }

        /// <summary>
        /// Per-player hash counting exchanges per gift type; it reaches the script as ARGV[1].
        /// </summary>
        private static string GIFT_HISTORY(string guid) => RedisConst.GenerateKey("gh", guid);

        public static async ETTask<DData> TryExchangeGift(this GiftCodeComponent self, string guid, string code,
            string group, string channel, long time)
        {
            // Order matches the script's ARGV: 1 history key, 2 code, 3 channel, 4 time, 5 group.
            var keys = new string[]{GIFT_HISTORY(guid), code, channel, time.ToString(), group};
            var result = await Redis.GLOBAL.EvalAsStringAsync("RedisLua_GiftCode", GiftKeys, keys);
            var data = DData.RestoreJson(result);
            var err = data.QueryInt("err");
            var error = BuildErrDesc(err);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            // On success the script returns the stored type, which is the config id as a string.
            return new DData("type",System.Convert.ToInt32(data.QueryString("type")));
        }

        /// <summary>
        /// Maps script error numbers to message keys; 7 and 8 (channel or group not allowed) share
        /// one key, and any other value yields null, which the caller treats as success.
        /// </summary>
        private static string BuildErrDesc(int code)
        {
            switch (code)
            {
                case 1:
                    return "Code_Invalid";
                case 2:
                    return "Code_Other_Used";
                case 3:
                    return "Code_No_Begin";
                case 4:
                    return "Code_OutDate";
                case 5:
                    return "Code_Type_Exchanged";
                case 6:
                    return "Code_Type_Times_Limit";
                case 7:
                case 8:
                    return "Code_Unavailable";
            }

            return null;
        }

        public static async ETTask<DData> CMD_G2D_EXCHANGE_CODE(this GiftCodeComponent self, DData args)
        {
            var guid = args.QueryString("guid");
            var code = args.QueryString("code");
            var group = args.Query("group").ToString();
            var channel = args.Query("channel").ToString();
            var time = args.QueryLong("time");
            // Shared codes are lower-cased before the exchange; other codes must match their
            // stored form exactly.
            if (GiftCodeConfigCategory.Instance.IsShareCode(code))
            {
                code = code.ToLower();
            }
            return await self.TryExchangeGift(guid, code, group, channel, time);
        }
        
         //  渠道礼包验证  Redis 不管
        public static async ETTask<DData> CMD_G2D_EXCHANGE_CHANNELCODE(this GiftCodeComponent self, DData args)
        {
            var guid = args.QueryString("guid");
            var group = args.Query("group").ToString();
            var channel = args.Query("channel").ToString();
            var time = args.QueryLong("time");
            var account = args.QueryString("account");   
            var code = args.QueryString("code");
            var serverId = args.Query("server_id").ToString();

            // Uses the handler registered under hive whatever the request's channel argument says.
            GiftCodeComponent.IGiftCodeChannel giftCode = SingleComponent<GiftCodeComponent>.Instance.Get("hive");
          

            if (giftCode == null)
            {
                return ResponseUtil.CommonError("GiftPack_InValid");
            }
            DData result = await giftCode.UseGiftCode(serverId, account, code);
           
            try
            {
                DData ret = new DData(result);
                int resCode = ret.QueryInt("code");
                string info = ret.QueryString("_msg");
                // Only code 100 counts as success; any other code returns the handler's _msg as
                // the error key.
                if (resCode != 100)
                {
                    return ResponseUtil.CommonError(info);
                }
            }
            catch(System.Exception ex)
            {
                // A failure while reading the handler's result is logged with the raw result and
                // reported as Data_Error.
                Log.Error($"{result}--{ex.ToString()}");
                return ResponseUtil.CommonError("Data_Error");
            }
            
            return ResponseUtil.Success;
        }
    }
}
