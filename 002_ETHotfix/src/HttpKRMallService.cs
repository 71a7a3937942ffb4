/*
 * Answers a web store's two calls for the KR channel: a profile lookup that lists a player's
 * characters by cs_code, and a payment notification that turns a paid purchase into a game order.
 * A notification passes checks on type, appid, vid and the character id nested in iap_payload. It
 * then goes through a purchase check posted to the verify endpoint, BuildOrderAsync, the game
 * server's NotifyCharged, and finally a delivery report from FinishOrderAsync. Each step returns
 * early on failure, so delivery is reported only after the order and the game notification have
 * both succeeded. IsSandbox picks the sandbox or live endpoints for both remote calls.
 */
using System;
using System.Net;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 韩服HIVE
    /// </summary>
    [HttpHandler(AppType.Http, "/krmall/")]
    public class HttpKRMallService: HttpEmallService
    {
        /// <summary>
        /// AppSecret is both what GetSecret returns and the bearer token sent with the verify and
        /// result calls.
        /// </summary>
        protected const string AppSecret = "<HIVE_API_TOKEN>";
        private const string VERIFY_URL = "https://hiveiap-verify.qpyou.cn/api_v4/verify";
        private const string VERIFY_SANDBOX_URL = "https://sandbox-hiveiap-verify.qpyou.cn/api_v4/verify";
        private const string RESULT_URL = "https://hiveiap.qpyou.cn/api_v4/item_result";
        private const string RESULT_SANDBOX_URL = "https://sandbox-hiveiap.qpyou.cn/api_v4/item_result";
        
        protected override string Channel => ChannelHelper.Foramt(GameChannel.KR);

        protected override string Store => "hive_web";
        /// <summary>
        /// Must equal the appid of an incoming notification; any other value is refused as
        /// InvalidAppId.
        /// </summary>
        protected string AppId => "<HIVE_WEB_APP_ID>"; // 商店appId

        public HttpKRMallService()
        {
            Response = new Error("result", "result_msg", 0);
        }

        protected override string GetSecret(int appId = 0) => AppSecret;

        // 一个猜测：韩服的订单由回调自己创建（BuildOrderAsync(config, ...)），原样交回游戏服的应答
        protected override DData ResolveOrder(DData data) => data;

        protected override DData ResolveRole(GameServerConfig config, DData data)
        {
            // Nests the role as server, then channel, then character: one server holding a single
            // placeholder channel with id 0 and name -, which holds a one-element character array,
            // with level kept as a string. NotifyCharged later reads character_id back from
            // iap_payload along the same key names.
            var role = new DData(3);
            role.Set("character_id", data.QueryString("id"));
            role.Set("character_name", data.QueryString("name"));
            role.Set("character_level", data.QueryString("level"));
            var channel = new DData(3);
            channel.Set("channel_id", "0");
            channel.Set("channel_name", "-");
            channel.Set("characters", new DData[] { role });
            var server = new DData(3);
            server.Set("server_id", config.DistIdStr);
            server.Set("server_name", config.Name);
            server.Set("channels", new DData[] { channel });
            return server;
        }
        
        #region 对外

        /// <summary>
        /// 获取角色人物列表
        /// </summary>
        /// <param name="request"></param>
        /// <param name="profiler"></param>
        /// <returns></returns>
        [Get("webstore-profile")]
        [Post("webstore-profile")]
        public async ETTask<string> GetRoleList(HttpListenerRequest request, CpuProfiler profiler)
        {
            // Declared outside the try so the final error result can still echo cs_code; it stays
            // 0 if reading the request fails first.
            long userId = 0;
            try
            {
                var args = GetRequestData(request, "GetRoleList");

                userId = args.QueryLong("cs_code");
                var account = ChannelHelper.FormatAccount(userId.ToString(), GameChannel.KR);
                var data = await QueryRoleListAsync(account, RoleResolver);
                // A DData reply is handled as the query's error result; anything else, including
                // null, is the role list and is answered 200, with null turned into an empty array
                // by BuildProfileResult.
                var role = data as DData;
                if (role != null)
                {
                    if (!ErrType.IsSuccess(role))
                    {
                        var resultMsg = ErrType.GetErrorDesc(role);
                        Tracer.Store.Trace(Store, $"{nameof(GetRoleList)} fail of {account} with result {resultMsg}");
                        // Both the live and the sandbox wording of a missing player map to a 204
                        // with User_Player_Not_Found; any other DData reply falls through to the
                        // 500 result below.
                        if (resultMsg == "User_Login_Role_Not_Exist" // 正式
                            || resultMsg == "User_Player_Not_Found") // 沙盒
                        {
                            return BuildProfileResult(204, "User_Player_Not_Found", userId);
                        }
                    }
                }
                else
                {
                    return BuildProfileResult(200, "success", userId, data);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            // Reached after an exception, or after a DData reply that was not one of the two
            // not-found errors.
            return BuildProfileResult(500, "Server_Error", userId);
        }
        
        /// <summary>
        /// 接收充值回调
        /// </summary>
        /// <param name="request"></param>
        /// <param name="profiler"></param>
        /// <returns></returns>
        [Get("webstore-notify")]
        [Post("webstore-notify")]
        public async ETTask<string> NotifyCharged(HttpListenerRequest request, CpuProfiler profiler)
        {
            try
            {
                var args = GetRequestData(request, "NotifyCharged");
                var type = args.QueryString("type");
                
                // Notifications of any type other than paid are acknowledged as success without
                // further work.
                if (type != "paid")
                    return Response.Success;

                // 校验包ID
                var appId = args.QueryString("appid");
                if (appId != AppId)
                {
                    Tracer.Store.Trace(Store, $"NotifyCharged bad appid: {appId}");
                    return Response.InvalidAppId;
                }

                // 换取openId
                var userId = args.QueryString("vid");
                if (string.IsNullOrEmpty(userId))
                {
                    Tracer.Store.Trace(Store, $"NotifyCharged bad userId from uid: {userId}");
                    return Response.InvalidUserId;
                }
                
                // 换取Role
                var iapPayload = args.QueryString("iap_payload");
                if (string.IsNullOrEmpty(iapPayload))
                {
                    Tracer.Store.Trace(Store, $"NotifyCharged bad payload with empty iap_payload");
                    return Response.InvalidRoleId;
                }
                var payload = DData.RestoreJson(iapPayload);
                // The character id sits at data.channels.characters.character_id in the parsed
                // payload; a null at any level ends the chain with null, which is then refused as
                // InvalidRoleId.
                var role = payload.QueryData("data")?.QueryData("channels")?.QueryData("characters")?.QueryString("character_id");
                if (string.IsNullOrEmpty(role))
                {
                    Tracer.Store.Trace(Store, $"NotifyCharged bad roleId from iap_payload: {iapPayload}");
                    return Response.InvalidRoleId;
                }
                
                // 换取服信息
                var config = GameServerConfigCategory.Instance.Get(role.AppId()); // 根据AppId/DistId/OpenId都可以；使用角色Id最简单
                if (config == null)
                {
                    return Response.InvalidRoleId;
                }
                
                // 效验服ID
                var distId = args.QueryInt("server_id");
                // A server_id of 0 or less skips this check; a positive one must match the config
                // found from the character id.
                if (distId > 0 && distId != config.DistId)
                {
                    Tracer.Store.Trace(Store, $"{nameof(NotifyCharged)} bad server_id: {distId}");
                    return Response.InvalidDistId;
                }
                
                var verifyUrl = App.BillingUrl(IsSandbox() ? VERIFY_SANDBOX_URL : VERIFY_URL);
                
                // Only purchase_bypass_info is forwarded, wrapped as a one-field JSON object.
                var json = new DData("purchase_bypass_info", args.QueryString("purchase_bypass_info"));
                var result = await HttpH.PostJsonBearerAsync(verifyUrl, AppSecret, json.ToString());
                if (string.IsNullOrEmpty(result))
                {
                    Tracer.Store.Trace(Store, "NotifyCharged bad verify with empty result");
                    return Response.UnknowError;
                }
                
                var verify = DData.RestoreJson(result);
                var ret = verify.QueryInt("result");
                // A nonzero result from the verifier stops the flow, and the verifier's reply body
                // is returned to the caller unchanged.
                if (ret != 0)
                {
                    Tracer.Store.Trace(Store, $"{nameof(NotifyCharged)} bad verify with result: {verify.Query("result")}");
                    return result;
                }
                
                // amount comes from the notification, while currency, price, product and
                // transaction id come from the verified reply; the transaction id serves as the
                // order id for both BuildOrderAsync and FinishOrderAsync.
                var pay = args.QueryInt("amount");
                var currency = verify.QueryString("hiveiap_currency");
                var price = verify.QueryInt("hiveiap_price");
                var productId = verify.QueryString("hiveiap_market_pid");
                var orderId = verify.QueryString("hiveiap_transaction_id");
                var account = ChannelHelper.FormatAccount(userId.ToString(), GameChannel.KR);
                // The store's product id is cut to its local form by ToLocalProduct before the
                // order is built against the config found above.
                var order = await BuildOrderAsync(config, BuildOrderArgs(role, ToLocalProduct(productId), currency, price, pay, orderId, account));
                if (!ErrType.IsSuccess(order))
                {
                    var resultMsg = ErrType.GetErrorDesc(order);
                    Tracer.Store.Trace(Store, $"NotifyCharged fail build order with result {resultMsg}");
                    return BuildOrderErrorResponse(order);
                }

                // Context数据扩充（流水纠正）
                var data = new DData(4);
                data.Set("pay", pay);
                data.Set("currency", currency);
                data.Set("orderId", orderId);
                data.Set("billNo", order.QueryString("billNo"));

                var result2 = await NotifyCharged(order.QueryString("extend"), data);
                var resp2 = DData.RestoreJson(result2);
                // The game server's reply is judged by this channel's Response rules; on failure
                // its raw text is returned and no delivery is reported.
                if (!Response.IsSuccess(resp2))
                {
                    Tracer.Store.Trace(Store, $"NotifyCharged notify fail with result {result2}");
                    return result2;
                }
                
                // 核销
                await FinishOrderAsync(userId, orderId);

                // Success is returned once the report has been sent, whatever its outcome, since
                // FinishOrderAsync only logs a failure.
                return Response.Success;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return Response.UnknowError;
            }
        }

        private static bool IsSandbox()
        {
            // Sandbox endpoints are used only when the app runs in test mode and the store tracer
            // also enables sandbox.
            return App.Options.IsTestMode && Tracer.Store.EnableSandbox;
        }

        protected static string ToLocalProduct(string remoteProduct) // 截取
        {
            // Keeps the text after the last dot, so com.game.gem60 becomes gem60; with no dot, or
            // only a dot at index 0, the id is returned unchanged.
            var pos = remoteProduct.LastIndexOf('.');
            if (pos > 0)
            {
                return remoteProduct.Substring(pos + 1);
            }
            return remoteProduct;
        }

        // 返回
        internal static string BuildProfileResult(int code, string msg, long userId, object data=null)
        {
            // A missing data argument becomes an empty DData array, so the data field is always
            // present in the serialized result.
            if (data == null) data = new DData[0];
            return Serializer.JsonText.Serialize(new DData("result_code", code, "result_message", msg, "cs_code", userId, "data", data));
        }

        private async ETTask FinishOrderAsync(string userId, string orderId)
        {
            // Reports delivery to the result endpoint with result_status 1 and the vid as a
            // player_id-type user id, again using AppSecret as the bearer token.
            var verifyUrl = App.BillingUrl(IsSandbox() ? RESULT_SANDBOX_URL : RESULT_URL);
                
            var json = new DData(4);
            json.Set("hiveiap_transaction_id", orderId);
            json.Set("result_status", 1); // 发货成功
            json.Set("user_id_type", "player_id");
            json.Set("user_id", userId); // 不是OpenId，而是鉴权返回的vid
        
            var result = await HttpH.PostJsonBearerAsync(verifyUrl, AppSecret, json.ToString());
            // An empty reply is ignored, and a reply that fails Response.IsSuccess is only logged
            // as a warning, so the caller never learns that the report failed.
            if (!string.IsNullOrEmpty(result))
            {
                var data = DData.RestoreJson(result);
                if (!Response.IsSuccess(data))
                {
                    Log.Warning($"订单({orderId})核销失败: {result}");
                }
            }
        }
        #endregion
    }
}
