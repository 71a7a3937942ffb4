/*
 * Exposes POST endpoints under /audit/ on the Manager app that let an outside admin system block
 * players or IPs, replace filter regexes, edit party profiles, rename roles and send mail. Each
 * handler reads the form body into a DData through GetFormData. It then runs up to four gates in
 * fixed order: required keys present, MD5 signature matches, timestamp not stale, and timestamp
 * not equal to the previous accepted one. Only then does it forward a command name and DData
 * payload to WebAdminSystem.Audit and turn the AdminResult into a success/msg reply. The static
 * Test_ helpers build signed requests the same way and post them, so client and server signing
 * must stay in step.
 */
using ETModel;
using System;
using System.Collections.Specialized;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace ETHotfix
{
    /// <summary>
    /// Registered for the Manager app type under the /audit/ prefix; each Post name below is
    /// appended to it, as the Test_ helpers' URLs show, e.g. "/audit/punish".
    /// </summary>
    [HttpHandler(AppType.Manager, "/audit/")]
    public class HttpAuditServer : AHttpHandler
    {

        /// <summary>
        /// Prepended to the signing text in BuildSign and used by both the endpoint checks and the
        /// Test_ helpers, so changing it invalidates every signature made with the old value.
        /// </summary>
        public const string AppSecret = "YOUR_APP_SECRET";

        /// <summary>
        /// Error texts returned in the msg field through Failure: one for each rejection gate, plus
        /// one for an unknown operation code.
        /// </summary>
        private const string ErrorLackParam = "参数不匹配";
        private const string ErrorBadSign = "签名不匹配";
        private const string ErrorExpired = "请求已过期";
        private const string ErrorFrequently = "请求过于频繁";
        private const string ErrorNotSupport = "未支持的操作";

        /// <summary>
        /// Timestamp of the last request that got as far as CheckFrequently. It is shared by every
        /// endpoint that calls that check, so two different operations sent back to back with the
        /// same timestamp count as a repeat.
        /// </summary>
        private int m_LastOperTime;

        [Post("punish")]
        public async ETTask<DData> Punish(HttpListenerRequest request, CpuProfiler profiler)
        {
            // The gates run in this order so that CheckFrequently records a timestamp only after
            // the request is known to be complete, signed and fresh.
            var content = GetRequestData(request);
            if (!CheckArgument(content, "serverId", "playerId", "leixing", "time", "remarks", "timestamp", "sign")) return Failure(ErrorLackParam);
            // The signed keys are a subset of the required ones, since serverId and leixing are
            // not signed. They are signed in this exact order, which Test_Punish repeats.
            if (!CheckSign(content, "playerId", "remarks", "time", "timestamp")) return Failure(ErrorBadSign);
            if (CheckExpired(content)) return Failure(ErrorExpired);
            if (CheckFrequently(content)) return Failure(ErrorFrequently);

            DData result = null;
            try
            {
                int dist = content.QueryInt("serverId", 0);
                string role = content.QueryString("playerId", null);
                int time = content.QueryInt("time", 0);
                string reason = content.QueryString("remarks", null);
                // time arrives in minutes and is turned into seconds, e.g. 30 becomes 1800. 0
                // means lift the block, and a negative value is left as is and so goes to the Add
                // branch.
                if (time > 0) time *= 60;
                // leixing picks the block kind: 0 blocks chat and 1 blocks the whole user. Any
                // other value is rejected before anything is sent to Audit.
                switch (content.QueryInt("leixing"))
                {
                    case 0:
                        if (time == 0)
                            result = await WebAdminSystem.Audit(WebAdminComponent.Instance, "DelBlackChatByRole",
                                new DData("dist", dist, "role", role));
                        else
                            result = await WebAdminSystem.Audit(WebAdminComponent.Instance, "AddBlackChatByRole",
                                new DData("dist", dist, "role", role, "time", time, "reason", reason));
                        break;
                    case 1:
                        if (time == 0)
                            result = await WebAdminSystem.Audit(WebAdminComponent.Instance, "DelBlackUserByRole",
                                new DData("dist", dist, "role", role));
                        else
                            result = await WebAdminSystem.Audit(WebAdminComponent.Instance, "AddBlackUserByRole",
                                new DData("dist", dist, "role", role, "time", time, "reason", reason));
                        break;
                    default:
                        return Failure(ErrorNotSupport);
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while reading values or awaiting Audit is returned as its
                // full text in msg rather than passed up to the HTTP layer.
                return Failure(ex.ToString());
            }

            // Audit's reply is checked with AdminResult.IsSuccess; on failure the reply itself is
            // serialized into msg.
            if (!AdminResult.IsSuccess(result)) return Failure(result.ToString());
            return Success();
        }

        [Post("blockip")]
        public async ETTask<DData> Blockip(HttpListenerRequest request, CpuProfiler profiler)
        {
            var content = GetRequestData(request);
            // Same four gates as Punish, with ip in place of the player keys; the signed order is
            // ip, remarks, time, timestamp.
            if (!CheckArgument(content, "ip", "time", "remarks", "timestamp", "sign")) return Failure(ErrorLackParam);
            if (!CheckSign(content, "ip", "remarks", "time", "timestamp")) return Failure(ErrorBadSign);
            if (CheckExpired(content)) return Failure(ErrorExpired);
            if (CheckFrequently(content)) return Failure(ErrorFrequently);

            DData result = null;
            try
            {
                string ip = content.QueryString("ip", null);
                int time = content.QueryInt("time", 0);
                string reason = content.QueryString("remarks", null);
                // Same minutes-to-seconds rule as Punish. 0 removes the IP from the block list,
                // and any other value adds it with that duration and reason.
                if (time > 0) time *= 60;
                if (time == 0)
                    result = await WebAdminSystem.Audit(WebAdminComponent.Instance, "DelBlackIp", new DData("ip", ip));
                else
                    result = await WebAdminSystem.Audit(WebAdminComponent.Instance, "AddBlackIp",
                        new DData("ip", ip, "time", time, "reason", reason));
            }
            catch (Exception ex)
            {
                return Failure(ex.ToString());
            }

            if (!AdminResult.IsSuccess(result)) return Failure(result.ToString());
            return Success();
        }

        [Post("regexword")]
        public async ETTask<DData> SetFilterWord(HttpListenerRequest request, CpuProfiler profiler)
        {
            var content = GetRequestData(request);
            // Only type, regContent and sign are required, and only type is signed. This endpoint
            // skips the expiry and repeat checks, so it never reads timestamp.
            if (!CheckArgument(content, "type", "regContent", "sign")) return Failure(ErrorLackParam);
            if (!CheckSign(content, "type")) return Failure(ErrorBadSign);

            DData result = null;
            try
            {
                string regContent = content.QueryString("regContent", null);
                // When regContent is empty or missing, nothing is sent to Audit.
                if (!string.IsNullOrEmpty(regContent))
                {
                    int type = content.QueryInt("type", 0);
                    // type selects which regex list receives the content: 0 RegexFraud, 1
                    // RegexWords, 2 RegexNames. All three use the same SetFilterWord command.
                    switch (type)
                    {
                        case 0:
                            result = await WebAdminSystem.Audit(WebAdminComponent.Instance, "SetFilterWord",
                                new DData("type", "RegexFraud", "content", regContent));
                            break;
                        case 1:
                            result = await WebAdminSystem.Audit(WebAdminComponent.Instance, "SetFilterWord",
                                new DData("type", "RegexWords", "content", regContent));
                            break;
                        case 2:
                            result = await WebAdminSystem.Audit(WebAdminComponent.Instance, "SetFilterWord",
                                new DData("type", "RegexNames", "content", regContent));
                            break;
                        default:
                            return Failure(ErrorNotSupport);
                    }
                }
            }
            catch (Exception ex)
            {
                return Failure(ex.ToString());
            }

            if (!AdminResult.IsSuccess(result)) return Failure(result.ToString());
            return Success();
        }

        [Post("party")]
        public async ETTask<DData> SetPartyProfile(HttpListenerRequest request, CpuProfiler profiler)
        {
            var content = GetRequestData(request);
            // bpName, bpNotice and bpEnounce are not required, so any of them may be absent and
            // read as null. The signature covers only playerId, time and timestamp, in that order.
            if (!CheckArgument(content, "serverId", "playerId", "time", "timestamp", "sign")) return Failure(ErrorLackParam);
            if (!CheckSign(content, "playerId", "time", "timestamp")) return Failure(ErrorBadSign);
            if (CheckExpired(content)) return Failure(ErrorExpired);
            if (CheckFrequently(content)) return Failure(ErrorFrequently);

            try
            {
                int dist = content.QueryInt("serverId", 0);
                // For this endpoint the playerId field carries the party identifier, which is sent
                // to Audit as "party".
                string party = content.QueryString("playerId", null);

                int time = content.QueryInt("time", 0);
                string name = content.QueryString("bpName", null);
                string notice = content.QueryString("bpNotice", null);
                string slogan = content.QueryString("bpEnounce", null);

                // Minutes to seconds as in Punish, e.g. 10 becomes 600.
                if (time > 0) time *= 60;

                var result = await WebAdminSystem.Audit(WebAdminComponent.Instance, "SetPartyProfile",
                            new DData("party", party, "time", time, "name", name, "notice", notice, "slogan", slogan, "dist", dist));
                // Here the result check sits inside the try, so an exception from IsSuccess or
                // ToString is reported the same way as one from Audit.
                if (!AdminResult.IsSuccess(result)) return Failure(result.ToString());
            }
            catch (Exception ex)
            {
                return Failure(ex.ToString());
            }
            return Success();
        }

        [Post("name")]
        public async ETTask<DData> SetRoleName(HttpListenerRequest request, CpuProfiler profiler)
        {
            var content = GetRequestData(request);
            if (!CheckArgument(content, "serverId", "playerId", "playerName", "timestamp", "sign")) return Failure(ErrorLackParam);
            // Signature covers playerId, playerName and timestamp in that order, matching
            // Test_Name.
            if (!CheckSign(content, "playerId", "playerName", "timestamp")) return Failure(ErrorBadSign);
            if (CheckExpired(content)) return Failure(ErrorExpired);
            if (CheckFrequently(content)) return Failure(ErrorFrequently);


            try
            {
                int dist = content.QueryInt("serverId", 0);
                string role = content.QueryString("playerId", null);
                string name = content.QueryString("playerName", null);

                var result = await WebAdminSystem.Audit(WebAdminComponent.Instance, "SetRoleName",
                            new DData("role", role, "name", name, "dist", dist));
                if (!AdminResult.IsSuccess(result)) return Failure(result.ToString());
            }
            catch (Exception ex)
            {
                return Failure(ex.ToString());
            }
            return Success();
        }

        [Post("mail")]
        public async ETTask<DData> SendMail(HttpListenerRequest request, CpuProfiler profiler)
        {
            var content = GetRequestData(request);
            if (!CheckArgument(content, "serverId", "playerId", "mailTitle", "mailContent", "timestamp", "sign")) return Failure(ErrorLackParam);
            // mailTitle and mailContent are required but not signed; only playerId and timestamp
            // go into the signature.
            if (!CheckSign(content, "playerId", "timestamp")) return Failure(ErrorBadSign);
            if (CheckExpired(content)) return Failure(ErrorExpired);
            if (CheckFrequently(content)) return Failure(ErrorFrequently);


            try
            {
                int dist = content.QueryInt("serverId", 0);
                string role = content.QueryString("playerId", null);
                string title = content.QueryString("mailTitle", null);
                string text = content.QueryString("mailContent", null);

                var result = await WebAdminSystem.Audit(WebAdminComponent.Instance, "SendMailRoleMessage",
                            new DData("role", role, "title", title, "content", text, "dist", dist));
                if (!AdminResult.IsSuccess(result)) return Failure(result.ToString());
            }
            catch (Exception ex)
            {
                return Failure(ex.ToString());
            }
            return Success();
        }

        /// <summary>
        /// Turns a URL-encoded form body into a DData keyed by field name; the raw body is logged
        /// first only when HTTP tracing is on.
        /// </summary>
        protected override DData GetFormData(string rawData, Encoding encoding)
        {
            if (Tracer.Http.EnableTrace) Log.Info("[GetFormData]" + rawData);
            NameValueCollection col = System.Web.HttpUtility.ParseQueryString(rawData, encoding);
            DData data = new DData(col.Count);
            foreach (var key in col.Keys)
            {
                // ParseQueryString gives a null key for a segment with no '=', and the pattern
                // match drops it. A name sent twice yields NameValueCollection's comma-joined
                // value, e.g. "a=1&a=2" stores "1,2".
                if (key is string name) data.Set(name, col[name]);
            }
            return data;
        }

        /// <summary>
        /// Returns true when this timestamp equals the one last recorded; otherwise it records it
        /// and returns false. Only one previous value is kept, so timestamps T, U, T in a row are
        /// all accepted. A missing timestamp reads as 0.
        /// </summary>
        private bool CheckFrequently(DData request)
        {
            int timestamp = request.QueryInt("timestamp", 0);
            if (timestamp == m_LastOperTime) return true;
            m_LastOperTime = timestamp;
            return false;
        }

        /// <summary>
        /// Stale when timestamp plus 15 is still below DateMgr.Game.Now, in Now's units. With Now =
        /// 1000, a timestamp of 984 is rejected (999 &lt; 1000) and 985 passes. A timestamp ahead
        /// of Now is never rejected here.
        /// </summary>
        private bool CheckExpired(DData request)
        {
            int timestamp = request.QueryInt("timestamp", 0);
            if ((timestamp + 15) < DateMgr.Game.Now) return true;
            return false;
        }

        /// <summary>
        /// Checks key presence only, not emptiness or type. A null request fails and an empty key
        /// list passes.
        /// </summary>
        private bool CheckArgument(DData request, params string[] keys)
        {
            if (request == null) return false;
            foreach (var key in keys)
            {
                if (!request.ContainsKey(key)) return false;
            }
            return true;
        }

        /// <summary>
        /// Recomputes the digest over the given keys and compares it with the sent sign ignoring
        /// case, so upper- or lower-case hex both match.
        /// </summary>
        private bool CheckSign(DData request, params string[] keys)
        {
            string sign = BuildSign(request, keys);
            return sign.Equals(request.QueryString("sign"), StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// The signing text is AppSecret followed by key=value for each key in the given order,
        /// with no separator. For example, keys playerId and time with values P1 and 5 give
        /// AppSecret + "playerId=P1time=5", and the MD5 of that text is the sign. Reordering the
        /// keys changes the digest. The method is static so the Test_ helpers can use it.
        /// </summary>
        private static string BuildSign(DData request, params string[] keys)
        {
            // Takes a StringBuilder from Serializer.Text and later turns it into a string through
            // the same helper.
            StringBuilder text = Serializer.Text.Take();
            text.Append(AppSecret);
            foreach (var key in keys)
            {
                text.Append(key);
                text.Append('=');
                text.Append(request.Query(key));
            }
            return Security.MD5(Serializer.Text.ToString(text));
        }

        /// <summary>
        /// Every endpoint replies in this two-field shape; msg is empty on success.
        /// </summary>
        private DData Success()
        {
            return new DData("success", true, "msg", string.Empty);
        }

        /// <summary>
        /// Same shape as Success, with success false and the reason in msg.
        /// </summary>
        private DData Failure(string msg)
        {
            return new DData("success", false, "msg", msg);
        }

        /// <summary>
        /// Builds and posts a signed punish request to the given address for a fixed test player on
        /// server 1; type and time go in as leixing and minutes, as Punish expects.
        /// </summary>
        public static async ETTask<string> Test_Punish(string address, int type, int time, string memo = "")
        {
            DData request = new DData();
            request.Set("serverId", "1");
            request.Set("playerId", "TestPlayer01");
            request.Set("leixing", type);
            request.Set("time", time);
            request.Set("remarks", memo);
            // Taken from DateMgr.Game.Now so the request passes CheckExpired when sent right away.
            request.Set("timestamp", DateMgr.Game.Now);
            // The sign must be computed after every signed key is set, since BuildSign reads their
            // values from this same request.
            request.Set("sign", BuildSign(request, "playerId", "remarks", "time", "timestamp"));
            string ret = await HttpX.PostJsonAsync(address + "/audit/punish", request);
            return ret;
        }

        /// <summary>
        /// Posts a signed block or unblock for a fixed IP to the Manager server's configured HTTP
        /// address.
        /// </summary>
        public static async ETTask<string> Test_Blockip(int time, string memo = "")
        {
            DData request = new DData();
            request.Set("ip", "10.0.70.16");
            request.Set("time", time);
            request.Set("remarks", memo);
            request.Set("timestamp", DateMgr.Game.Now);
            request.Set("sign", BuildSign(request, "ip", "remarks", "time", "timestamp"));
            string ret = await HttpX.PostJsonAsync(App.Config.ManagerServer.HttpAddress + "/audit/blockip", request);
            return ret;
        }

        /// <summary>
        /// Reads the regex content from a .txt file through ConfigHelper.GetText. timestamp is set,
        /// but the regexword endpoint does not check it.
        /// </summary>
        public static async ETTask<string> Test_Regexword(int type, string text)
        {
            DData request = new DData();
            request.Set("type", type);
            request.Set("regContent", ConfigHelper.GetText(text, ".txt"));
            request.Set("timestamp", DateMgr.Game.Now);
            request.Set("sign", BuildSign(request, "type"));
            string ret = await HttpX.PostJsonAsync(App.Config.ManagerServer.HttpAddress + "/audit/regexword", request);
            return ret;
        }

        /// <summary>
        /// Party fields go under the bp* keys that SetPartyProfile reads; only playerId, time and
        /// timestamp are signed.
        /// </summary>
        public static async ETTask<string> Test_Party(int time, string bpName, string bpNotice, string bpEnounce)
        {
            DData request = new DData();
            request.Set("serverId", "1");
            request.Set("playerId", "TestPlayer02");
            request.Set("time", time);
            request.Set("bpName", bpName);
            request.Set("bpNotice", bpNotice);
            request.Set("bpEnounce", bpEnounce);
            request.Set("timestamp", DateMgr.Game.Now);
            request.Set("sign", BuildSign(request, "playerId", "time", "timestamp"));
            string ret = await HttpX.PostJsonAsync(App.Config.ManagerServer.HttpAddress + "/audit/party", request);
            return ret;
        }

        /// <summary>
        /// Posts a signed rename for a fixed test player on server 1.
        /// </summary>
        public static async ETTask<string> Test_Name(string name)
        {
            DData request = new DData();
            request.Set("serverId", "1");
            request.Set("playerId", "TestPlayer01");
            request.Set("playerName", name);
            request.Set("timestamp", DateMgr.Game.Now);
            request.Set("sign", BuildSign(request, "playerId", "playerName", "timestamp"));
            string ret = await HttpX.PostJsonAsync(App.Config.ManagerServer.HttpAddress + "/audit/name", request);
            return ret;
        }

        /// <summary>
        /// Posts signed mail for a fixed test player; title and content travel unsigned.
        /// </summary>
        public static async ETTask<string> Test_Mail(string title, string content)
        {
            DData request = new DData();
            request.Set("serverId", "1");
            request.Set("playerId", "TestPlayer01");
            request.Set("mailTitle", title);
            request.Set("mailContent", content);
            request.Set("timestamp", DateMgr.Game.Now);
            request.Set("sign", BuildSign(request, "playerId", "timestamp"));
            string ret = await HttpX.PostJsonAsync(App.Config.ManagerServer.HttpAddress + "/audit/mail", request);
            return ret;
        }
    }
}
