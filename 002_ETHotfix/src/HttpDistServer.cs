/*
 * Serves the /Dist/ HTTP endpoints a client uses to choose a dist and log in. LoadHistory and
 * LoadRoles read the account's login history from Redis, and LoadRoles sends role queries out to
 * login servers. CheckLogin runs a Redis Lua check and returns the login server address, and
 * LoginUser forwards the request to a login server. Handlers parse the body with
 * GetRequestDataAsync, return a Data_Error DData when the body or account is missing, and turn a
 * thrown exception into a logged Server_Error. The reader and writer helpers at the end wait on
 * the executors built in DistServerComponentSystem.Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    [HttpHandler(AppType.HttpDist, "/Dist/")]
    public class HttpDistServer : AHttpHandler
    {
        /// <summary>
        /// Both overloads wrap ResponseUtil.CommonError, and the second also carries a numeric
        /// code.
        /// </summary>
        private DData Error(string msg)
        {
            return ResponseUtil.CommonError(msg);
        }

        private DData Error(string msg, int code)
        {
            return ResponseUtil.CommonError(msg, code);
        }

        protected static IPAddress GetRealIPAddress(HttpListenerRequest request)
        {
            var remoteIP = request.RemoteEndPoint.Address;
            try
            {
                // 通过 X-Real-IP 裸跑时，也能伪造此来源: 'X-Real-IP:x.x.x.x'
                string X_Real_IP = request.Headers["X-Real-IP"];
                if (!string.IsNullOrEmpty(X_Real_IP) && IPAddress.TryParse(X_Real_IP, out var realIP))
                {
                    return realIP;
                }

                // 通过 X-Forwarded-For 裸跑仍能伪造，可以用于方便做版署区分 
                string X_Forwarded_For = request.Headers["X-Forwarded-For"];
                if (!string.IsNullOrEmpty(X_Forwarded_For))
                {
                    // 有可能经过多个代理服
                    var ips = X_Forwarded_For.Split(',').Select(ip => ip.Trim());
                    foreach (string ip in ips)
                    {
                        if (IPAddress.TryParse(ip, out var fwIP))
                        {
                            return fwIP;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return remoteIP;
        }

        [Get]
        [Post]
        public async ETTask<DData> LoadHistory(HttpListenerRequest request, CpuProfiler profiler)
        {
            DData data = await this.GetRequestDataAsync(request);
            if (data == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            string account = data.QueryString("account");
            if (string.IsNullOrEmpty(account))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var result = new DData(4);
            try
            {
                DData history = await Redis.GetHistory(account);
                result.Set("history", history);
                this.Sample(profiler, "GetHistory");
                // With a non-empty history, only the dists named by its keys are fetched, as a
                // dictionary. An account with no history gets the full dist set instead, so a new
                // player still sees every dist.
                if (history != null && history.Count > 0)
                {
                    Dictionary<string, DData> dists = await Redis.GetDists(history.Keys.ToArray());
                    result.Set("dists", dists);
                }
                else
                {
                    DData dists = await Redis.GetDists();
                    result.Set("dists", dists);
                }
                this.Sample(profiler, "GetDists");
                result.Set("alias", DistAliasSystem.GetDistAliasList(SingleComponent<DistAliasComponent>.Instance));
                if (App.EnableWhiteDist)
                {
                    result.Set("white", WhiteListSystem.IsWhiteUser(SingleComponent<WhiteListComponent>.Instance, account));
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                return Error("Server_Error");
            }
            return result;
        }

        [Get]
        [Post]
        public async ETTask<DData> LoadRoles(HttpListenerRequest request, CpuProfiler profiler)
        {
            DData data = await this.GetRequestDataAsync(request);
            if (data == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            string account = data.QueryString("account");
            if (string.IsNullOrEmpty(account))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var result = new DData();
            try
            {
                DData history = await Redis.GetHistory(account);
                this.Sample(profiler, "GetHistory");

                // 分组
                if (history != null && history.Count > 0)
                {
                    // History keys are dist ids. A non-numeric key makes int.Parse throw, which
                    // ends in Server_Error. Ids with no GameServerConfig are dropped, and the rest
                    // are grouped by login server, so dists 1 and 2 on server A plus dist 5 on
                    // server B give two groups.
                    var groups = history.Keys.Select(v => int.Parse(v))
                        .Where(x => GameServerConfigCategory.Instance.GetDist(x) != null)
                        .GroupBy(v => GameServerConfigCategory.Instance.GetDist(v).LoginServer); ;

                    // 并发查询角色
                    using (MultiTask task = MultiTask.Create())
                    {
                        foreach (var item in groups)
                        {
                            // One inner command goes to each login server with that server's dist
                            // ids as "list". All of them run concurrently and write into the
                            // shared result.
                            task.Add(LoadCharacters(item.Key, result, new DData("list", item, "account", account)));
                        }
                        await task.Run();
                    }

                    this.Sample(profiler, "LoadRoles");
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                return Error("Server_Error");
            }
            return result;
        }

        /// <summary>
        /// Sends inner command 4010 to the login server and copies a successful reply's entries
        /// into result. A non-success reply is dropped without error, so that server's roles are
        /// simply absent.
        /// </summary>
        internal static async ETTask LoadCharacters(AServerConfig config, DData result, DData data)
        {
            DData response = await InnerCommand.Send(config.InnerIPPort, 4010, data);
            if (ErrType.IsSuccess(response))
            {
                result.Copy(response);
            }
        }

        [Get]
        [Post]
        public async ETTask<DData> RefreshDists(HttpListenerRequest request, CpuProfiler profiler)
        {
            try
            {
                DData dists = await Redis.GetDists();
                this.Sample(profiler, "RefreshDists");
                return dists;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return Error("Server_Error");
            }
        }

        [Get]
        [Post]
        public async ETTask<DData> LoginUser(HttpListenerRequest request, CpuProfiler profiler)
        {
            DData data = await this.GetRequestDataAsync(request);
            if (data == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            try
            {
                // 跨服时, 请求分组由login服完成
                LoginServerConfig loginConfig = LoginServerConfigCategory.Instance.Select(RandomX.I);
                DData response = await InnerCommand.Send(loginConfig.InnerIPPort, 4015, data);
                return response;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return Error("Server_Error");
            }
        }

        /// <summary>
        /// Redis KEYS for the check script, where KEYS[1] is the hash the script reads each dist's
        /// JSON from. It is built once, when the class is first used.
        /// </summary>
        static readonly string[] lua_LoginKeys = new string[] { App.LOGIN_DIST() };

        [Get]
        [Post]
        public async ETTask<DData> CheckLogin(HttpListenerRequest request, CpuProfiler profiler)
        {
            var ip = GetRealIPAddress(request);
            if (WhiteListSystem.IsBlackIP(SingleComponent<WhiteListComponent>.Instance, ip))
            {
                return Error("User_Ip_Blocked");
            }

            DData data = await this.GetRequestDataAsync(request);
            if (data == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            string account = data.QueryString("account");
            if (string.IsNullOrEmpty(account))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int dist = data.QueryInt("dist");

            const int CODE_SUCC = 100;
            const int CODE_FULL = 102;
            long code = 0;
            try
            {
                // 接口要校验是否预创建过角色, 完整流程: LoadHistory -> CheckLogin -> LoginUser(OP1)
                code = await Redis.DIST.EvalAsIntAsync(nameof(RedisLua_DistCheckLogin), lua_LoginKeys,
                    new string[] { App.LOGIN_HISTORY(account), dist.ToString(), App.MaxRegisterText });
                this.Sample(profiler, "CheckLogin");
            }
            catch (Exception e)
            {
                Log.Error(e);
                return Error("Server_Error");
            }

            if (Tracer.Http.EnableCheckLogin)
            {
                Log.Info($"{account}/{ip} {nameof(CheckLogin)} {dist} with result {code}");
            }

            // A code below 100 is the dist's own non-open state and 102 means full. Any other code
            // besides 100, such as 101 for an unknown dist, gives Server_Dist_Error.
            if (code != CODE_SUCC)
            {
                if (code < CODE_SUCC)
                {
                    // 维护
                    bool whiteness = false;
                    // Only state 2 can be passed, by a white-listed account or IP. State 0 always
                    // returns the maintenance error, while state 2 from a white-listed IP goes on
                    // to the address lookup.
                    if (code == 2)
                    {
                        // 开放预约
                        if (WhiteListSystem.IsWhiteUser(SingleComponent<WhiteListComponent>.Instance, account))
                        {
                            whiteness = true;
                        }
                        if (WhiteListSystem.IsWhiteIP(SingleComponent<WhiteListComponent>.Instance, ip))
                        {
                            whiteness = true;
                        }
                    }
                    if (!whiteness)
                    {
                        // A configured App.MaintainTips text replaces the default maintenance
                        // message.
                        if (!string.IsNullOrEmpty(App.MaintainTips))
                        {
                            return Error(App.MaintainTips);
                        }
                        return Error("Server_Dist_Maintain");
                    }
                }
                else if (code == CODE_FULL)
                {
                    // 满服
                    if (!WhiteListSystem.IsWhiteUser(SingleComponent<WhiteListComponent>.Instance, account))
                    {
                        // Reached only for accounts that are not white-listed, since white-listed
                        // accounts ignore the register limit. The current dists are attached so
                        // the client can pick another one, and if fetching them fails the error is
                        // still returned without them.
                        DData failed = Error("Server_Dist_Full");
                        try
                        {
                            DData dists = await Redis.GetDists();
                            if (dists != null)
                            {
                                failed.Set("dists", dists);
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Error(e);
                        }
                        return failed;
                    }
                }
                else
                {
                    return Error("Server_Dist_Error");
                }
            }

            // This lookup runs even after the script passes, so a dist known to Redis but missing
            // from GameServerConfig still fails with Server_Dist_Error.
            GameServerConfig gameConfig = GameServerConfigCategory.Instance.GetDist(dist);
            if (gameConfig == null)
            {
                return Error("Server_Dist_Error");
            }
            DData response = new DData("address", gameConfig.LoginServer.EncryptAddress, "domain", SingleComponent<VersionComponent>.Instance.EncryptDomainProxy);
            return response;
        }

        /// <summary>
        /// Waits on the reader executor under the given name; its concurrency was set in
        /// DistServerComponentSystem.Awake.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private ETTask<CorWorker> TakeReader(string name)
        {
            return SingleComponent<DistServerComponent>.Instance.Reader.Wait(name);
        }

        /// <summary>
        /// Waits on the writer executor under the given name; it is sized the same way as the
        /// reader.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private ETTask<CorWorker> TakeWriter(string name)
        {
            return SingleComponent<DistServerComponent>.Instance.Writer.Wait(name);
        }

        /// <summary>
        /// Returns the reader executor's Snapshot text.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private string SnapshotReader()
        {
            return SingleComponent<DistServerComponent>.Instance.Reader.Snapshot();
        }

        /// <summary>
        /// Returns the writer executor's Snapshot text.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private string SnapshotWriter()
        {
            return SingleComponent<DistServerComponent>.Instance.Writer.Snapshot();
        }
    }
}
