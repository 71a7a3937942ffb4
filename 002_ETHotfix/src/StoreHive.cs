/*
 * Channel that checks purchases against a remote verify service. ClientNotify posts the client's
 * bypass info there, checks the result, decrypts the iapPayload that SignBillNo attached at
 * registration and adds the market fields. It then sends the payload to its own NotifyUrl, which
 * runs Verify, CheckSign and CheckBill. CheckBill checks the market, product, currency, price and
 * billNo, then records the bill as Paid with the app id as pay mode. Product ids carry an app
 * prefix when the app id is in s_Key2AppId.
 */
namespace ETHotfix
{
	using System;
	using System.Collections.Generic;
	using ETModel;

	public class StoreHive : AStore
	{

		/// <summary>
		/// Maps app ids to the prefix placed before remote product ids.
		/// </summary>
		public static Dictionary<int, string> s_Key2AppId = new Dictionary<int, string>
		{
			{22290, "com.example.app.google"},
			{22291, "com.example.appapple"},
			{22292, "com.example.appone"},
			{22379, "com.example.appone_beta"},
			{22452, "com.example.appgalaxy"},
		};
		/// <summary>
		/// Maps market ids to app id keys; a market not listed here fails CheckBill with
		/// NoAvailable.
		/// </summary>
		public static Dictionary<int, int> s_Market2AppId = new Dictionary<int, int>
		{
			{1, 22291},
			{2, 22290},
			{4, 22292},
			{6, 22452},
		};

		private const string APP_SECRET = "YOUR_HIVE_APP_SECRET";
		public const string VERIFY_URL = "https://hiveiap-verify.qpyou.cn/api_v4/verify";
		private const string VERIFY_SANDBOX_URL = "https://sandbox-hiveiap-verify.qpyou.cn/api_v4/verify";

		/// <summary>
		/// Reply bodies built once per instance; RESULT picks among the result_code ones.
		/// </summary>
		protected readonly string STATE_0= new DData("result_code", 0, "msg", "OK").ToString();
		protected readonly string STATE_1000 = new DData("result_code", 1000, "msg", "未知错误").ToString();
		protected readonly string STATE_1001 = new DData("result_code", 1001, "msg", "验签失败").ToString();
		protected readonly string STATE_1002 = new DData("result_code", 1002, "msg", "参数异常").ToString();
		protected readonly string STATE_1003 = new DData("result_code", 1003, "msg", "金额错误").ToString();
		protected readonly string STATE_1005 = new DData("result_code", 1005, "msg", "游戏错误").ToString();
		protected readonly string STATE_1007 = new DData("result_code", 1007, "msg", "订单不存在").ToString();

		protected readonly string STATE_100 = new DData("code", 100, "message", "Success").ToString();
		protected readonly string STATE_200 = new DData("code", 400, "msg", "Invalid user information (CS_CODE)").ToString();
		protected readonly string STATE_400 = new DData("code", 400, "msg", "Request parameter error").ToString();
		protected readonly string STATE_401 = new DData("code", 400, "msg", "Request JSON error").ToString();
		protected readonly string STATE_500 = new DData("code", 400, "msg", "Server processing error").ToString();
		protected readonly string STATE_501 = new DData("code", 400, "msg", "DB communication error").ToString();
		protected readonly string SUCCESS = "success";

		public override string Name => "hive";

		protected override async ETTask<string> CheckBill(OrderLog order, DData args)
		{
			// These args are the decrypted registration payload plus the market fields that
			// ClientNotify adds.
			int price = args.QueryInt("price");//不确定Order的price是什么时候填充的
			string currency = args.QueryString("currency") ?? order.Currency;

			int price1 = order.GetPrice();
			// "product" is the remote product id written by RegisterCore, compared with the market
			// pid that the verify service reports.
			string purchaserInfo = args.QueryString("product");
			int hiveMarketId = args.QueryInt("hiveiap_market_id", 0);
			string hiveMarketPid = args.QueryString("hiveiap_market_pid");


			//验证Market是否存在
			if (!s_Market2AppId.TryGetValue(hiveMarketId, out int appId))
            {
				Trace("Bill {0} bad BillNo({1}/{2}=>{3}/{4}):{5}:{6}", order.BillNo, order.Currency, price1, currency, price, hiveMarketId, hiveMarketPid);
				return RESULT(ErrorCode.NoAvailable); 
			}
			
			//商品确认
			if (purchaserInfo != hiveMarketPid)
			{
				Trace("Bill {0} bad charge price({1}/{2}=>{3}/{4}):{5}:{6}", order.BillNo, order.Currency, price1, currency, price, hiveMarketId, hiveMarketPid);
				return RESULT(ErrorCode.Product);
			}

			//价格确认
			if (currency != order.Currency || price1 != price)
			{
				Trace("Bill {0} bad charge price({1}/{2}=>{3}/{4}):{5}:{6}", order.BillNo, order.Currency, price1, currency, price, hiveMarketId, hiveMarketPid);
				return RESULT(ErrorCode.Price);
			}

			//订单确认
			string billNo = args.QueryString("billNo");
			if (billNo != order.BillNo)
            {
				Trace("Bill {0} bad BillNo({1}/{2}=>{3}/{4}):{5}:{6}", order.BillNo, order.Currency, price1, currency, price, hiveMarketId, hiveMarketPid);
				return RESULT(ErrorCode.Checksum);
			}

			DData dt = new DData();
			dt.Set("payTime", args.Query("payTime"));
			string orderId = args.QueryString("hiveiap_transaction_id");
			// PayMode stores the app id from the market table, and the memo is a small JSON object
			// holding payTime.
			await UpdateBill(order, orderId, appId.ToString(), currency, price, OrderState.Paid, dt.ToString());

			return RESULT(ErrorCode.Success); //相当于开启到账流程
		}

		protected override bool CheckSign(DData args)
		{
			string signed = BuildSign(args);
			if (signed != args.QueryString("sign"))
			{
				Trace("Bill {0} bad sign with args: {1}", args.QueryString("billNo"), args);
				return false;
			}
			return true;
		}

		private static string BuildSign(DData data)
		{
			// The sign joins price and billNo with the secret; SignBillNo signs the registration
			// reply and CheckSign the decrypted payload, so both must carry the same price and
			// billNo.
			return Security.Encrypt64($"{data.Query("price")}|{data.Query("billNo")}|{APP_SECRET}");
		}

		protected override string GetBillNo(DData args)
		{
			return args.QueryString("billNo");
		}

		protected override string ToRemoteProduct(int appId, string product)
		{
			// Apps not in the table fall back to the base mapping without a prefix.
			if (s_Key2AppId.TryGetValue(appId, out string prefix))
			{
				ChargeConfig config = ChargeConfigCategory.Instance.GetProduct(product);
				return $"{prefix}.{ChargeConfig.ToRemoteProduct(config.KO)}";
			}
			return base.ToRemoteProduct(appId, product);
		}

		protected override string ToLocalProduct(int appId, string remoteProduct)
		{
			if (s_Key2AppId.TryGetValue(appId, out string prefix))
			{
				string localProduct = $"{prefix}.";
				// Strips the prefix if present, e.g. "<prefix>.x" becomes "x"; other ids are
				// looked up unchanged.
				string pro = remoteProduct.StartsWith(localProduct) ? remoteProduct.Substring(localProduct.Length) : remoteProduct;
				ChargeConfig config = ChargeConfigCategory.Instance.GetOtherProduct(pro);
				return ChargeConfig.ToLocalProduct(config.ProductId);
			}
			return base.ToLocalProduct(appId, remoteProduct);
		}

		protected override void SignBillNo(Role role, DData data)
        {
			string signed = BuildSign(data);
			data.Set("sign", signed);
			// The payload is encoded after the sign is set, so the decrypted copy still carries it
			// for CheckSign.
			data.Set("iapPayload", Security.Encrypt64(data.ToString()));
		}

		protected override string RESULT(int code)
        {
			// Codes without a case, such as Product, Checksum, NoAvailable and StatusFailure, map
			// to STATE_1000.
			switch (code)
            {
				case ErrorCode.Success: return STATE_0;
				case ErrorCode.Signature: return STATE_1001;
				case ErrorCode.Argument: return STATE_1002;
				case ErrorCode.Price: return STATE_1003;
				case ErrorCode.NotExist: return STATE_1007;
				case ErrorCode.System: return STATE_1005;
				default: return STATE_1000;
			}
		}

		public override async ETTask<DData> ClientNotify(Role role, DData args)
        {
			int marketId = 0;
			string purchaserInfo = string.Empty;
			string iapPayloadStr = string.Empty;
			string trsId = string.Empty;
			DData request = new DData("purchase_bypass_info", args.QueryString("bypassInfo"));
			// Test mode uses the sandbox endpoint; App.BillingUrl is applied to the chosen URL.
			string url = App.BillingUrl(App.Options.IsTestMode ? VERIFY_SANDBOX_URL : VERIFY_URL);
			string jsonStr = await HttpH.PostJsonBearerAsync(url, APP_SECRET, request.ToString());
			if (!string.IsNullOrEmpty(jsonStr))
			{
				try
				{
					DData iap_result = new DData(jsonStr);
					int result = iap_result.QueryInt("result");
					string result_msg = iap_result.QueryString("result_msg");
					int cancelState = iap_result.QueryInt("hiveiap_purchase_cancel_state");

					// A nonzero result or cancel state returns an error key formed from the
					// result, e.g. 3 gives "RECHARGE_HIVE_3".
					if (result != 0 || cancelState != 0)
					{
						Trace($@"[{Name}] verify fail: {role.Guid} {nameof(ClientNotify)} : {result}-{result_msg}");
						return ResponseUtil.CommonError(GetErrorMsg(result));
					}

					// A result of 0 with any message other than "success" is treated as already
					// shipped and returns args unchanged.
					if (result_msg != SUCCESS)
                    {
						Trace($"[{Name}] Shipped, repeated verification:" + jsonStr.ToString());
						return args;
					}

					iapPayloadStr = iap_result.QueryString("hiveiap_iap_payload");
					purchaserInfo = iap_result.QueryString("hiveiap_market_pid");
					marketId = iap_result.QueryInt("hiveiap_market_id");
					trsId = iap_result.QueryString("hiveiap_transaction_id");
				}
				catch (Exception e)
				{
					Trace($"[{Name}] {role.Guid} {nameof(ClientNotify)} e: {jsonStr}----{e.Message}\n{e.StackTrace}");
					return ResponseUtil.CommonError("Charge_BadProduct");
				}

				// Without a payload nothing is forwarded and args are returned.
				if(string.IsNullOrEmpty(iapPayloadStr))
                {
					Trace($"[{Name}] verify fail,iapPayloadStr is null :" + jsonStr.ToString());
					return args;
				}

				try
                {
					DData data = DData.RestoreJson(Security.Decrypt64(iapPayloadStr));
					data.Add("hiveiap_market_pid", purchaserInfo);
					data.Add("hiveiap_market_id", marketId);
					data.Add("hiveiap_transaction_id", trsId);
					// A result_code of 0 (STATE_0) from this request means CheckBill accepted the
					// bill; any other code or an empty reply is an error.
					string r2 = await HttpX.GetAsync(data.BuilHttpUrl(NotifyUrl));
					if(!string.IsNullOrEmpty(r2))
                    {
						DData o2 = new DData(r2);
						int result_code = o2.QueryInt("result_code");
						if (result_code != 0)
						{
							Trace($"[{Name}] verify fail：{r2}-code:{result_code}");
							return ResponseUtil.CommonError("Charge_BadProduct");
						}
					}
					else
                    {
						Trace("[" + Name + "] verify fail：" + r2);
						return ResponseUtil.CommonError("Data_Failed");
						
					}
				}
				catch (Exception e)
				{
					Trace($"{role.Guid} {nameof(ClientNotify)} e2: {iapPayloadStr}----{e.Message}\n{e.StackTrace}");
					return ResponseUtil.CommonError("Charge_BadProduct");
				}
			}
			// An empty verify reply also ends here, returning args without forwarding anything.
			return args;
		}

		private static string GetErrorMsg(int code) => $"RECHARGE_HIVE_{code}";
	}
}
