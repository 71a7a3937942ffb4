/*
 * Handles a web pay shop's signed calls for the QQ channel: listing a user's roles, listing
 * products for a role and creating an order. Each handler reads the request, picks the secret for
 * its appId, and refuses unknown apps and bad signatures. It then validates the server and role
 * ids and passes the rest to the shared HttpEmallService helpers, naming the reply key that holds
 * the payload. The overrides fix the sign format, the per-app secret lookup and the field names
 * given to role and order data.
 */
using System;
using System.Collections.Generic;
using System.Net;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 新QQ商城版本
    /// </summary>
    [HttpHandler(AppType.Http, "/webpay/")]
    public class HttpQQMallService : HttpEmallService
    {
        protected override string Channel => ChannelHelper.Foramt(GameChannel.QQ);

        protected override string Store => "qqsy";
        
        protected readonly string DefaultSecret = "<QQ_MALL_SECRET_1429>";
        /// <summary>
        /// Secrets are chosen per appId; an appId missing from this table makes GetSecret return
        /// null, and the handler then answers InvalidAppId.
        /// </summary>
        protected readonly Dictionary<int, string> AppSecrets = new Dictionary<int, string>
        {
            { 1417, "<QQ_MALL_SECRET_1417>" }, // 独幻1.0(1417)-预留
            { 1418, "<QQ_MALL_SECRET_1418>" }, // 独幻2.0(1418)-预留
            { 1429, "<QQ_MALL_SECRET_1429>" }, // 独幻1.0(1429)-使用
        };

        public HttpQQMallService()
        {
            // Response must exist before any handler runs, as every early return is taken from it;
            // this channel names its reply fields code and msg.
            Response = new Error("code", "msg", 1);
        }

        #region 对外

        /// <summary>
        /// 获取角色列表
        /// </summary>
        /// <param name="request"></param>
        /// <param name="profiler"></param>
        /// <returns></returns>
        [Get("roles")]
        [Post("roles")]
        public async ETTask<string> GetRoleList(HttpListenerRequest request, CpuProfiler profiler)
        {
            try
            {
                var args = GetRequestData(request, "GetRoleList");
                
                var appId = args.QueryInt("appId");
                var secret = GetSecret(appId);
                // The secret lookup comes before the sign check because CheckSign needs the secret
                // of the app the request names.
                if (secret == null) return Response.InvalidAppId;
                if (!CheckSign("GetRoleList", args, secret, "sign")) return Response.BadSignature;

                var userId = args.QueryString("userId");
                if (string.IsNullOrEmpty(userId)) return Response.InvalidUserId;
                var channel = args.QueryString("channel");
                if (string.IsNullOrEmpty(channel)) return Response.InvalidChannelId;
                // The account is built from userId, appId and channel together, and each of them
                // had to be present to get here.
                var account = BuildAccount(userId, appId, channel);

                return await GetRoleListAsync(account, "roles"); // 角色接口单独处理
            }
            catch (Exception e)
            {
                Log.Error(e);
                return Response.UnknowError;
            }
        }

        /// <summary>
        /// 获取商品列表
        /// </summary>
        /// <param name="request"></param>
        /// <param name="profiler"></param>
        /// <returns></returns>
        [Get("products")]
        [Post("products")]
        public async ETTask<string> GetProductList(HttpListenerRequest request, CpuProfiler profiler)
        {
            try
            {
                var args = GetRequestData(request, "GetProductList");

                var appId = args.QueryInt("appId");
                var secret = GetSecret(appId);
                if (secret == null) return Response.InvalidAppId;
                if (!CheckSign("GetProductList", args, secret, "sign")) return Response.BadSignature;

                var distIdStr = args.QueryString("serverId");
                // serverId must parse as an integer and match a configured dist through GetDist;
                // for example, serverId abc or an unknown number gives InvalidDistId.
                if (!int.TryParse(distIdStr, out var distId)) return Response.InvalidDistId;
                var config = GameServerConfigCategory.Instance.GetDist(distId);
                if (config == null) return Response.InvalidDistId;

                var roleId = args.QueryString("roleId");
                // The role id is only checked for being present; it is not compared with the
                // server found above.
                if (string.IsNullOrEmpty(roleId)) return Response.InvalidRoleId;

                return await GetProductListAsync(roleId, "products");
            }
            catch (Exception e)
            {
                Log.Error(e);
                return Response.UnknowError;
            }
        }

        /// <summary>
        /// 生成订单
        /// </summary>
        /// <param name="request"></param>
        /// <param name="profiler"></param>
        /// <returns></returns>
        [Get("newOrder")]
        [Post("newOrder")]
        public async ETTask<string> BuildOrder(HttpListenerRequest request, CpuProfiler profiler)
        {
            try
            {
                var args = GetRequestData(request, "BuildOrder");
                
                var appId = args.QueryInt("appId");
                var secret = GetSecret(appId);
                if (secret == null) return Response.InvalidAppId;
                if (!CheckSign("BuildOrder", args, secret, "sign")) return Response.BadSignature;

                if (!int.TryParse(args.QueryString("serverId"), out var distId)) return Response.InvalidDistId;
                var config = GameServerConfigCategory.Instance.GetDist(distId);
                if (config == null) return Response.InvalidDistId;

                var roleId = args.QueryString("roleId");
                if (string.IsNullOrEmpty(roleId)) return Response.InvalidRoleId;

                var productId = args.QueryString("productId");
                // A product id is required, but the order is then created in CNY with 0 for both
                // amount and money, none of them read from the request.
                if (string.IsNullOrEmpty(productId)) return Response.InvalidProductId;
                // 不需要校验商品列表 - 各种优惠力度导致无法校验，以客户端为准

                return await BuildOrderAsync(roleId, productId, "CNY", 0, 0, "result");
            }
            catch (Exception e)
            {
                Log.Error(e);
                return Response.UnknowError;
            }
        }
        #endregion

        protected override DData ResolveRole(GameServerConfig config, DData data)
        {
            var role = new DData(5);
            role.Set("roleId", data.QueryString("id"));
            role.Set("roleLevel", data.QueryInt("level"));
            role.Set("roleName", data.QueryString("name"));
            // Unlike the role data of the other channels, the server id is written as the integer
            // DistId rather than DistIdStr.
            role.Set("serverId", config.DistId);
            role.Set("serverName", config.Name);
            return role;
        }

        protected override DData ResolveOrder(DData data)
        {
            // Keeps only billNo, as cpOrderID, and extend, as callBackInfo, from the game server's
            // order reply.
            var order = new DData(2);
            order.Set("cpOrderID", data.QueryString("billNo"));
            order.Set("callBackInfo", data.QueryString("extend"));
            return order;
        }

        protected override string GetSecret(int appId = 0)
        {
            if (AppSecrets.TryGetValue(appId, out var appSecret))
                return appSecret;
            
            // An unknown appId is logged only when the Http tracer enables emall tracing; null is
            // returned either way.
            if (Tracer.Http.EnableEmall)
                Log.Info($"{nameof(HttpQQMallService)}.{nameof(GetSecret)}: {appId}");
            return null;
        }

        protected override string BuildSign(DData args, string secret)
        {
            // The hashed text puts an & between the rendered parameters and the secret; if
            // ToHttpParam gave a=1&b=2 and the secret were s, MD5 runs over a=1&b=2&s.
            return Security.MD5($"{args.ToHttpParam()}&{secret}");
        }
    }
}
