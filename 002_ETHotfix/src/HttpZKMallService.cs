/*
 * Serves the ZK channel shop's signed HTTP calls for role lists, a single role's info, product
 * lists and new orders, passing each on to the HttpEmallService helpers with data as the reply
 * key. Every handler parses the request, checks its sign with the one fixed secret, and validates
 * the user, role, server or product ids. Any exception is logged before the handler answers
 * UnknowError. The overrides set the sign format and rename game-server role and order fields into
 * the names this shop uses.
 */
using System;
using System.Net;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 台服
    /// </summary>
    [HttpHandler(AppType.Http, "/zkmall/")]
    public class HttpZKMallService : HttpEmallService
    {
        protected override string Channel => ChannelHelper.Foramt(GameChannel.ZK);

        protected override string Store => "zk";

        /// <summary>
        /// Every request shares this single secret, and the appId argument is ignored.
        /// </summary>
        protected override string GetSecret(int appId = 0)
        {
            return "<ZK_MALL_SECRET>";
        }

        public HttpZKMallService()
        {
            // Response has to be in place before any handler runs, because each early return reads
            // from it; replies carry ret and msg as field names.
            Response = new Error("ret", "msg", 2);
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

                var secret = GetSecret();
                if (!CheckSign("GetRoleList", args, secret, "sign")) return Response.BadSignature;

                var userId = args.QueryString("user_id");
                if (string.IsNullOrEmpty(userId)) return Response.InvalidUserId;
                // The account comes from the user id alone, and GetRoleListAsync is told to put
                // the roles under data.
                var account = BuildAccount(userId);

                return await GetRoleListAsync(account, "data"); // 角色接口单独处理
            }
            catch (Exception e)
            {
                Log.Error(e);
                // A failure anywhere is logged and answered with UnknowError instead of the
                // exception.
                return Response.UnknowError;
            }
        }

        /// <summary>
        /// 获取角色主界面数据
        /// </summary>
        /// <param name="request"></param>
        /// <param name="profiler"></param>
        /// <returns></returns>
        [Get("roleInfo")]
        [Post("roleInfo")]
        public async ETTask<string> GetRoleInfo(HttpListenerRequest request, CpuProfiler profiler)
        {
            try
            {
                var args = GetRequestData(request, "GetRoleInfo");

                var secret = GetSecret();
                if (!CheckSign("GetRoleInfo", args, secret, "sign")) return Response.BadSignature;

                var roleId = args.QueryString("role_id");
                if (string.IsNullOrEmpty(roleId)) return Response.InvalidRoleId;
                // A role id whose AppId() value matches no server config is refused just like an
                // empty one.
                var config = GameServerConfigCategory.Instance.Get(roleId.AppId());
                if (config == null) return Response.InvalidRoleId;
                var distId = args.QueryInt("server_id");
                // A positive server_id must agree with the config's DistId, so with DistId 7 a
                // server_id of 7 passes and 8 fails; 0 or less is not checked.
                if (distId > 0 && distId != config.DistId) return Response.InvalidDistId;

                return await GetRoleInfoAsync(roleId, "data");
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

                var secret = GetSecret();
                if (!CheckSign("GetRoleInfo", args, secret, "sign")) return Response.BadSignature;

                var roleId = args.QueryString("role_id");
                if (string.IsNullOrEmpty(roleId)) return Response.InvalidRoleId;
                var config = GameServerConfigCategory.Instance.Get(roleId.AppId());
                if (config == null) return Response.InvalidRoleId;
                var distId = args.QueryInt("server_id");
                if (distId > 0 && distId != config.DistId) return Response.InvalidDistId;

                return await GetProductListAsync(roleId, "data");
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

                var secret = GetSecret();
                if (!CheckSign("GetRoleInfo", args, secret, "sign")) return Response.BadSignature;

                var roleId = args.QueryString("role_id");
                if (string.IsNullOrEmpty(roleId)) return Response.InvalidRoleId;
                var productId = args.QueryString("product_id");
                if (string.IsNullOrEmpty(productId)) return Response.InvalidProductId;
                // price and total_fee go through as integers for amount and money, and the
                // currency defaults to TWD when the request omits it.
                var amount = args.QueryInt("price");
                var money = args.QueryInt("total_fee");
                var currency = args.QueryString("currency", "TWD");

                return await BuildOrderAsync(roleId, productId, currency, amount, money, "data");
            }
            catch (Exception e)
            {
                Log.Error(e);
                return Response.UnknowError;
            }
        }
        #endregion

        protected override string BuildSign(DData args, string secret)
        {
            // MD5 runs over the ToHttpParam text with the secret appended directly and no
            // separator, so params a=1&b=2 with secret s hash a=1&b=2s.
            return Security.MD5($"{args.ToHttpParam()}{secret}");
        }

        protected override DData ResolveRole(GameServerConfig config, DData data)
        {
            // Produces the five flat fields this shop reads: id, name and level from the role
            // data, and the server's DistIdStr and Name from the config.
            var role = new DData(5);
            role.Set("role_id", data.QueryString("id"));
            role.Set("role_name", data.QueryString("name"));
            role.Set("role_level", data.QueryInt("level"));
            role.Set("server_id", config.DistIdStr);
            role.Set("server_name", config.Name);
            return role;
        }

        protected override DData ResolveOrder(DData data)
        {
            // Maps the game server's order reply onto the shop's names: billNo to out_trace_no,
            // notifyUrl to callback_url and extend to callback_params.
            var order = new DData(3);
            order.Set("out_trace_no", data.QueryString("billNo"));
            order.Set("callback_url", data.QueryString("notifyUrl"));
            order.Set("callback_params", data.QueryString("extend"));
            return order;
        }
    }
}
