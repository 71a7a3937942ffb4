/*
 * Serves HTTP endpoints that mail bonuses to players, answer a gift code probe and list the dists
 * where an account has roles. GiveBonus checks a SHA-1 hash sent in the Apihash header.
 * SendBonusMail then validates the body with VerifyMailRequest, confirms the role on the dist's
 * login server, and asks the manager server to send a mail whose attachments come from
 * BuildMailBonuses. QueryDist asks the dist server which dists hold the account, sends one role
 * query per login server through QueryDistRolesAsync, and wraps the collected entries with
 * BuildUserDistInfo. Every reply is JSON text carrying a numeric code and a message.
 */
namespace ETHotfix
{
	using System.Net;
	using ETModel;
	using System.Collections.Generic;
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Each handler binds to the route named in its Get and Post attributes and accepts either
    /// verb.
    /// </summary>
    [HttpHandler(AppType.HTTPServer, "/hive/")]
    public class HttpHiveSDKServer : AHttpHandler
    {
        /// <summary>
        /// A request whose gameIndex differs from this value is answered with 50005 before any
        /// server is contacted.
        /// </summary>
        private static readonly int GameIndex = 3066;
        /// <summary>
        /// idCategory must equal this string exactly, otherwise VerifyMailRequest answers 40004.
        /// </summary>
        private static readonly string IDCategory = "playerid";
        /// <summary>
        /// Sent as default_lang in the dist list reply.
        /// </summary>
        private static readonly string DefaultLang = "ko";
        /// <summary>
        /// Code 100 is the success reply of the gift code endpoint; Success builds the same code
        /// with a data payload added.
        /// </summary>
        protected readonly string SUCCESS = new DData("code", 100, "message", "success").ToString();
        protected readonly string STATE_200 = new DData("code", 200, "message", "No parameter, or invalid parameter name.").ToString();
        protected readonly string STATE_201 = new DData("code", 201, "message", "No data, or invalid cs_code.").ToString();

        public static readonly string BONUS_STATE_20000 = new DData("code", 20000, "message", "No issues with the request. Processing successful").ToString();
        public static string BONUS_STATE_20001 = new DData("code", 20001, "message", "No issues with the request.Already processed successfully (duplicate request) If a normal processed transactionId already exists").ToString();
        public static string BONUS_STATE_40001 = new DData("code", 40001, "message", "Request JSON error").ToString();
        public static string BONUS_STATE_40002 = new DData("code", 40002, "message", "Hash error").ToString();
        public static string BONUS_STATE_40003 = new DData("code", 40003, "message", "Missing required parameter key").ToString();
        public static string BONUS_STATE_40004 = new DData("code", 40004, "message", "Required parameter key type error").ToString();
        public static string BONUS_STATE_40005 = new DData("code", 40005, "message", "Required parameter value is empty").ToString();
        public static string BONUS_STATE_40006 = new DData("code", 40006, "message", "Invalid required parameter value (e.g. negative)").ToString();
        public static string BONUS_STATE_50001 = new DData("code", 50001, "message", "Non-existent user").ToString();
        public static string BONUS_STATE_50004 = new DData("code", 50004, "message", "DB registration error").ToString();
        public static string BONUS_STATE_50005 = new DData("code", 50005, "message", "Parameter error (e.g. non-existent item code)").ToString();

        [Get("bonus")]
        [Post("bonus")]
        public async ETTask<string> GiveBonus(HttpListenerRequest request, CpuProfiler profiler)
        {
            DData data = GetRequestData(request);
            // A body that could not be read into DData is reported as a JSON error before the hash
            // is checked.
            if (data == null)
            {
                return BONUS_STATE_40001;
            }
            // 验证hash
            string receivedHash = request.Headers["Apihash"];
            string generateHash = GenerateHash(data);
            // A missing header gives null, which never equals the computed lowercase hex string,
            // so such a request also gets 40002.
            if (receivedHash != generateHash) {
                Log.Error($"请求hash错误： Apihash:[{receivedHash}]---hash:[{generateHash}]");
                return BONUS_STATE_40002;
            }
            // The hash is checked before any field, so a body with both bad fields and a wrong
            // hash reports 40002.
            string result = await SendBonusMail(data);
            return result;
        }

        private async ETTask<string> SendBonusMail(DData args)
        {
            // 检查参数
            string checkResult = VerifyMailRequest(args);
            // null means every field passed; any other value is already the reply to send.
            if (checkResult != null)
            {
                return checkResult;
            }
            // transactionId is checked only after the other fields. It goes with the mail request,
            // so the manager server can recognise a repeat.
            string transactionId = args.QueryString("transactionId");
            if (string.IsNullOrEmpty(transactionId))
            {
                return BONUS_STATE_40003;
            }
            // 玩家uid
            string id = args.QueryString("id");
            string serverId = args.QueryString("serverId");
            // serverId is the dist number. GetDist returns null for an unknown dist, which is
            // answered with 40006.
            int dist = int.Parse(serverId);
            GameServerConfig config = GameServerConfigCategory.Instance.GetDist(dist);
            if (config == null)
            {
                return BONUS_STATE_40006;
            }
            // 验证玩家账号是否在改区组
            var roleArgs = new DData("account", ChannelHelper.FormatAccount(id, GameChannel.APP), "dist", serverId);
            // Command 3002 looks up the role for the id formatted for the APP channel on this
            // dist. A failed reply or one with no entries gives 50001, and a banned role gives
            // 50005.
            DData roleResponse = await InnerCommand.Send(config.LoginServer.InnerIPPort, 3002, roleArgs);
            if (!ErrType.IsSuccess(roleResponse))
            {
                return BONUS_STATE_50001;
            }
            if ((roleResponse?.Count ?? 0) <= 0 )
            {
                return BONUS_STATE_50001;
            }
            if (roleResponse.QueryBoolean("ban"))
            {
                return BONUS_STATE_50005;
            }
            string role = roleResponse.QueryString("role");
            // 发邮件
            var mailMessage = args.QueryData("templateMessage");
            DData koMessage = mailMessage.QueryData("ko");
            var mailArgs = new DData(7);
            mailArgs.Set("role", role);
            mailArgs.Set("title", GetKoString(koMessage.QueryString("title")));
            mailArgs.Set("content", GetKoString(koMessage.QueryString("body")));
            mailArgs.Set("attach", BuildMailBonuses(args));
            mailArgs.Set("log", args.QueryString("reason"));
            mailArgs.Set("dist", dist);
            WebAdminApi.SetTransactionId(mailArgs, transactionId);
            // Command 3006 sends the mail. A failed command gives 50004, while admin result code
            // 1009 is reported as 20001, a transactionId that was already processed.
            DData mailResponse = await InnerCommand.Send(config.ManagerServer.InnerIPPort, 3006, mailArgs);
            if (!ErrType.IsSuccess(mailResponse))
            {
                return BONUS_STATE_50004;
            }
            if (!AdminResult.IsSuccess(mailResponse))
            {
                int code = AdminResult.GetCode(mailResponse);
                if (code == 1009)
                {
                    return BONUS_STATE_20001;
                }
                return BONUS_STATE_50004;
            }
            return BONUS_STATE_20000;
        }

        private string GetKoString(string content)
        {
            // Example: the six characters backslash, u, a, c, 0, 0 match, and hex ac00 (44032)
            // becomes the single character U+AC00. Text without such escapes comes back unchanged.
            return Regex.Replace(content, @"\\u([0-9A-Fa-f]{4})", m => ((char)int.Parse(m.Groups[1].Value, NumberStyles.HexNumber)).ToString());
        }

        /// <summary>
        /// The checks run in a fixed order and the first failure is returned, so a request with
        /// several faults reports only the earliest one.
        /// </summary>
        private string VerifyMailRequest(DData data)
        {
            // valid fields
            string idCategory = data.QueryString("idCategory");
            if (idCategory != IDCategory)
            {
                return BONUS_STATE_40004;
            }
            int gameIndex = data.QueryInt("gameIndex");
            if (gameIndex != GameIndex)
            {
                return BONUS_STATE_50005;
            }
            string id = data.QueryString("id");
            if (string.IsNullOrEmpty(id))
            {
                return BONUS_STATE_50001;
            }
            string serverId = data.QueryString("serverId");
            if (string.IsNullOrEmpty(serverId))
            {
                return BONUS_STATE_40006;
            }
            string reason = data.QueryString("reason");
            if (string.IsNullOrEmpty(reason))
            {
                return BONUS_STATE_40006;
            }
            List<DData> details = data.QueryDataList("detail");
            if ((details?.Count ?? 0) <= 0)
            {
                return BONUS_STATE_40005;
            }
            // Every detail entry must pass three tests: CheckAction accepts its action, its
            // assetCode parses to a positive int, and its amount is above zero.
            foreach (DData detail in details)
            {
                if (!CheckAction(detail.QueryString("action")))
                {
                    return BONUS_STATE_40006;
                }
                string assetCode = detail.QueryString("assetCode");
                int itemId;
                // A non-numeric assetCode leaves itemId at 0, which fails the next test.
                int.TryParse(assetCode, out itemId);
                if (itemId <= 0)
                {
                    return BONUS_STATE_40006;
                }
                int amount = detail.QueryInt("amount");
                if (amount <= 0)
                {
                    return BONUS_STATE_40006;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs only after VerifyMailRequest has passed, so each detail has a positive numeric
        /// assetCode and amount. Example: assetCode "501" with amount 3 becomes num 3, id 501.
        /// </summary>
        private List<DData> BuildMailBonuses(DData data)
        {
            var bonuses = new List<DData>();
            List<DData> details = data.QueryDataList("detail");
            foreach (var detail in details)
            {
                string assetCode = detail.QueryString("assetCode");
                int amount = detail.QueryInt("amount");
                int.TryParse(assetCode, out var id);
                bonuses.Add(new DData("num", amount, "id", id));
            }
            return bonuses;
       }

        private bool CheckAction(string action)
        {
            // Only "s" and "p" pass; "w", "r", null and any other value return false.
            switch (action)
            {
                case "s":
                case "p":
                    return true;
                case "w":
                case "r":
                default:
                    return false;
            }
        }

        [Get("giftcode")]
        [Post("giftcode")]
        public async ETTask<string> GiftCode(HttpListenerRequest request, CpuProfiler profiler)
        {
            DData data = GetRequestData(request);
            if (data == null)
            {
                // Any body that parses gets SUCCESS; its fields are not read.
                return STATE_200;
            }
            return SUCCESS;
        }

        [Get("dist")]
        [Post("dist")]
        public async ETTask<string> QueryDist(HttpListenerRequest request, CpuProfiler profiler)
        {
            try
            {
                DData data = GetRequestData(request);
                // cs_code carries the user id, which is formatted for the APP channel before the
                // query.
                string account = data.QueryString("cs_code");
                if (string.IsNullOrEmpty(account))
                {
                    return STATE_201;
                }
                var config = App.Config.DistServer;
                account = ChannelHelper.FormatAccount(account, GameChannel.APP);

                // Command 3001 returns a DData whose keys are dist numbers as strings. A failed
                // reply or one with no keys gives 201.
                DData distsInfo = await InnerCommand.Send(config.InnerIPPort, 3001, new DData("account", account));
                if (!ErrType.IsSuccess(distsInfo))
                {
                    return STATE_201;
                }
                int count = distsInfo.Count;
                if (count == 0)
                {
                    return STATE_201;
                }
                // 按区服分组
                var dists = from v in distsInfo.Keys 
                           let dist = int.Parse(v)
                           where GameServerConfigCategory.Instance.GetDist(dist) != null
                           group dist by GameServerConfigCategory.Instance.GetDist(dist).LoginServer into distGroup select distGroup;
                // The role queries for every login server append their entries to this one list,
                // so its order follows the order in which replies arrive.
                var severList = new List<DData>();

                // One QueryDistRolesAsync per login server is added to the MultiTask, and Run
                // awaits them all. Each call receives that group's dist numbers under list.
                using (MultiTask task = MultiTask.Create())
                {
                    foreach (var distGroup in dists)
                    {
                        task.Add(QueryDistRolesAsync(distGroup.Key, severList, 
                        new DData("list", distGroup, "account", account)));
                    }
                    await task.Run();
                }

                var result = BuildUserDistInfo(severList);
                return Success(result);
            }
            catch (Exception ex)
            {
                // Any exception, such as a dist key that int.Parse cannot read, ends in STATE_200.
                Log.Error("QueryDist:" + ex.Message);
                return STATE_200;
            }
        }

        /// <summary>
        /// Sends command 4010 to one login server. Each key of the reply is a dist number and its
        /// value the role data. Dists without a config are skipped, and a failed reply adds
        /// nothing, so that server's dists drop out of the list.
        /// </summary>
        internal static async ETTask QueryDistRolesAsync(AServerConfig config, List<DData> datas, DData data)
        {
            DData roles = await InnerCommand.Send(config.InnerIPPort, 4010, data);
            if (ErrType.IsSuccess(roles))
            {
                foreach (var item in roles)
                {
                    GameServerConfig serverInfo = GameServerConfigCategory.Instance.GetDist(int.Parse(item.Key));
                    if (serverInfo != null)
                    {
                        DData role = item.Value as DData;
                        var info = new DData(3);
                        info.Set("server_id", item.Key);
                        // The display name is the config Name under the "ko" key. The role's power
                        // is passed through without conversion.
                        info.Set("server_display_names", new DData("ko", serverInfo?.Name));
                        var addinfo = new DData();
                        addinfo.Set("user_detail", new DData("nickname", role.QueryString("name"), "power", role.Query("power")));
                        addinfo.Set("region", "ASIA");
                        info.Set("additionalinfo", addinfo);
                        datas.Add(info);
                    }
                }
            }
        }

        public DData BuildUserDistInfo(List<DData> datas)
        {
            var args = new DData();
            args.Set("default_lang", DefaultLang);
            args.Set("extra_display", 0);
            args.Set("server_list", datas);
            return args;
        }

        /// <summary>
        /// Wraps data under key with code 100, the same code as SUCCESS.
        /// </summary>
        private string Success(object data, string key = "data")
        {
            return Serializer.JsonText.Serialize(new DData("code", 100, "message", "Success", key, data), false);
        }

        /// <summary>
        /// The input is a fixed prefix followed by GetUnicodeData, encoded as UTF-8. The digest
        /// becomes lowercase hex without dashes; for example, bytes 0x0A and 0xFF give "0aff".
        /// </summary>
        private static string GenerateHash(DData rawData)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                string jsGame = "YOUR_HIVE_API_HASH_SECRET" + GetUnicodeData(rawData);
                byte[] hashBytes = sha1.ComputeHash(Encoding.UTF8.GetBytes(jsGame));
                return BitConverter.ToString(hashBytes).Replace("-", "").ToLower();
            }
        }

        public static string GetUnicodeData(DData data)
        {
            DData message = data.QueryData("templateMessage");
            if (message == null)
            {
                return data.ToString();
            }
            DData koBody = message.QueryData("ko");
            if (koBody == null)
            {
                return data.ToString();
            }
            string title = koBody.QueryString("title");
            string body = koBody.QueryString("body");
            koBody.Set("title", ConvertKoToUnicodeEscape(title));
            koBody.Set("body", ConvertKoToUnicodeEscape(body));
            return data.ToString().Replace("\\\\","\\");
        }

        // 检查韩语字符并将其转为unicode转义序列
        private static string ConvertKoToUnicodeEscape(string input)
        {
            StringBuilder result = new StringBuilder();
            foreach (char c in input)
            {
                if (IsKorean(c))
                {
                    result.Append("\\u" + ((int)c).ToString("x4"));
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        // 判断一个字符是否是韩文字符
        public static bool IsKorean(char character)
        {
            return (character >= 0xAC00 && character <= 0xD7AF) || // 韩文音节
                   (character >= 0x1100 && character <= 0x11FF) || // 韩文字母
                   (character >= 0x3130 && character <= 0x318F);   // 兼容韩文字母
        }
    }
}
