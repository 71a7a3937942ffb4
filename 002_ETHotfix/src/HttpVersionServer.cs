/*
 * Answers the /Version/ check that tells a client which version, package and server addresses to
 * use. Check builds one DData and returns at the first branch that matches: test clients
 * identified by IP, then builds under review, then the normal latest-version reply.
 * GetRealIPAddress resolves the IP from headers the same way as the /Dist/ handler, and Check
 * consults it only when testing mode is on.
 */
using System;
using System.Linq;
using System.Net;
using ETModel;

namespace ETHotfix
{
    [HttpHandler(AppType.HttpVersion, "/Version/")]
    public class HttpVersionServer : AHttpHandler
    {
        /// <summary>
        /// Uses the same order as the /Dist/ handler: X-Real-IP, then the first parsable
        /// X-Forwarded-For entry, then the socket address. Any exception falls back to the socket
        /// address.
        /// </summary>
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
        public async ETTask<DData> Check(HttpListenerRequest request, CpuProfiler profiler)
        {
            DData data = await this.GetRequestDataAsync(request);
            if (data == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (Tracer.Http.EnableCheckVersion)
            {
                Log.Info($"{nameof(HttpVersionServer)} {nameof(Check)}: {data}");
            }

            int clientType = data.QueryInt("client");
            string appVersion = data.QueryString("appVersion");
            int channelId = data.QueryInt("channelId");
            // appId is read only for the review log line. checkId is just the channel id, used for
            // the package and review lookups.
            int appId = data.QueryInt("appId");
            int checkId = channelId;

            var result = new DData(4);
            // The account server address is set first so every branch carries it. The ?. operator
            // leaves it null when no account server is configured, and the review branch
            // overwrites it.
            result.Set("account", App.Config.AccountServer?.OuterAddress);
            // Only client type 2 receives the encrypted domain proxy.
            if (clientType == 2)
            {
                result.Set("domain", SingleComponent<VersionComponent>.Instance.EncryptDomainProxy);
            }
            
            // 测试服检查
            if (SingleComponent<VersionComponent>.Instance.IsTesting)
            {
                // The IP is resolved only in testing mode and is matched as text against the
                // testing list.
                var ip = GetRealIPAddress(request);
                string ipText = ip.ToString();
                if (Tracer.Http.EnableCheckVersion)
                {
                    Log.Info("HttpVersionServer ip: " + ipText + " ");
                }
                if (VersionComponentSystem.IsInTesting(SingleComponent<VersionComponent>.Instance, ipText))
                {
                    // Test clients get the test version, the test server and the package version,
                    // and skip the review check entirely.
                    result.Set("testing", true);
                    result.Set("version", VersionComponentSystem.GetTestVersion(SingleComponent<VersionComponent>.Instance).Version);
                    result.Set("address", VersionComponentSystem.GetTestServer(SingleComponent<VersionComponent>.Instance));
                    result.Set("package", VersionComponentSystem.GetPackageVerssion(SingleComponent<VersionComponent>.Instance, clientType, checkId));
                    return result;
                }
            }

            // 检查审核状态
            string version = data.QueryString("version");
            string packageVersion = data.QueryString("package");
            bool adminReivew = data.QueryBoolean("review");
            // Either the client's own "review" flag or a server-side review match on package
            // version, client type and channel puts the client in review.
            if (adminReivew || VersionComponentSystem.IsInReview(SingleComponent<VersionComponent>.Instance, packageVersion, clientType, checkId))
            {
                Log.Info($"{nameof(HttpVersionServer)} in review: packageVersion|{packageVersion} clientType|{clientType} appVersion|{appVersion} channelId|{channelId} appId|{appId} checkId|{checkId} isReview|{adminReivew} ");
                result.Set("review", true);
                // The review reply echoes the client's own version and points both the game and
                // account addresses at review servers. It carries no package info.
                result.Set("version", version);
                result.Set("address", VersionComponentSystem.GetReviewServer(SingleComponent<VersionComponent>.Instance, clientType));
                result.Set("account", VersionComponentSystem.GetReviewAccountServer(SingleComponent<VersionComponent>.Instance));
                return result;
            }

            // 最新版本推送
            result.Set("version", VersionComponentSystem.GetClientVersion(SingleComponent<VersionComponent>.Instance, clientType).Version);
            string package = VersionComponentSystem.GetPackageVerssion(SingleComponent<VersionComponent>.Instance, clientType, checkId);
            result.Set("package", package);
            result.Set("isPackage", VersionComponentSystem.GetIsPackage(SingleComponent<VersionComponent>.Instance, appVersion, package));

            return result;
        }
    }
}
