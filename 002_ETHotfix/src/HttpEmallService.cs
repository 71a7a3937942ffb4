#if SERVER

namespace ETHotfix
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using ETModel;

    public abstract class HttpEmallService : SdkApiService
    {
	    /// <summary>
	    /// 生成错误，该错误的key适用于HttpEmall
	    /// </summary>
		public class Error
	    {
			/// <summary>
			/// - English -
			/// </summary>
			public const int English = 0;

			/// <summary>
			/// - Simple Chinese -
			/// </summary>
			public const int SimplifiedChinese = 1;

			/// <summary>
			/// - Traditional Chinese -
			/// </summary>
			public const int TraditionalChinese = 2;

			/// <summary>
			/// 成功
			/// </summary>
			public string Success { get; protected set; }

			/// <summary>
			/// 未知错误
			/// </summary>
			public string UnknowError { get; protected set; }

			/// <summary>
			/// 无效签名
			/// </summary>
			public string BadSignature { get; protected set; }

			/// <summary>
			/// 无效的参数
			/// </summary>
			public string BadArguments { get; protected set; }

			/// <summary>
			/// 无效的AppId
			/// </summary>
			public string InvalidAppId { get; protected set; }

			/// <summary>
			/// 无效的账号
			/// </summary>
			public string InvalidUserId { get; protected set; }

			/// <summary>
			/// 无效的Dist
			/// </summary>
			public string InvalidDistId { get; protected set; }

			/// <summary>
			/// 无效的Role
			/// </summary>
			public string InvalidRoleId { get; protected set; }

			/// <summary>
			/// 无效的Channel
			/// </summary>
			public string InvalidChannelId { get; protected set; }

			/// <summary>
			/// 无效的Product
			/// </summary>
			public string InvalidProductId { get; protected set; }

			/// <summary>
			/// 无效的Price
			/// </summary>
			public string InvalidPrice { get; protected set; }

			/// <summary>
			/// Dist不存在
			/// </summary>
			public string DistNotExist { get; protected set; }

			/// <summary>
			/// Role不存在
			/// </summary>
			public string RoleNotExist { get; protected set; }

			/// <summary>
			/// Product不存在
			/// </summary>
			public string ProductNotExist { get; protected set; }

			protected string CodeKey;
			protected string MessageKey;
			protected int Language;

			public Error(string codeKey, string messageKey, int language)
			{
				CodeKey = codeKey;
				MessageKey = messageKey;
				Language = language;
				Success = GetError(0);
				UnknowError = GetError(1000);
				BadSignature = GetError(1001);
				BadArguments = GetError(1002);
				InvalidAppId = GetError(2001);
				InvalidUserId = GetError(2002);
				InvalidDistId = GetError(2003);
				InvalidRoleId = GetError(2004);
				InvalidChannelId = GetError(2005);
				InvalidProductId = GetError(2006);
				InvalidPrice = GetError(2007);
				DistNotExist = GetError(3001);
				RoleNotExist = GetError(3002);
				ProductNotExist = GetError(3003);
			}

			private string GetError(int code)
			{
				string message = Messages[code][Language];
				return new DData(CodeKey, code, MessageKey, message).ToString();
			}

			private string GetMessage(int code)
			{
				return Messages[code][Language];
			}

			public string Result(object data, string key = "data")
			{
				return Serializer.JsonText.Serialize(new DData(CodeKey, 0, MessageKey, GetMessage(0), key, data), false);
			}

			public string Failure(string message)
			{
				return new DData(CodeKey, 999, MessageKey, message).ToString();
			}

			public bool IsSuccess(DData data)
			{
				return data.QueryInt(CodeKey) == 0;
			}

			private static readonly Dictionary<int, string[]> Messages = new Dictionary<int, string[]>()
			{
				{0, new[]{"Success", "成功", "成功"} },
				{1000, new[]{"UnknowError","未知错误","未知錯誤"} },
				{1001, new[]{"BadSignature", "验签失败","驗簽失敗"} },
				{1002, new[]{"BadArguments", "参数异常", "參數异常"} },
				{2001, new[]{"InvalidAppId", "无效的AppId", "無效的AppId"} },
				{2002, new[]{"InvalidUserId", "无效的账号", "無效的帳號"} },
				{2003, new[]{"InvalidDistId", "无效的区组", "無效的區組"} },
				{2004, new[]{"InvalidRoleId", "无效的角色", "無效的角色"} },
				{2005, new[]{"InvalidChannelId", "无效的渠道", "無效的渠道"} },
				{2006, new[]{"InvalidProductId", "无效的商品", "無效的商品"} },
				{2007, new[]{"InvalidPrice", "无效的金额", "無效的金額"} },
				{3001, new[]{"DistNotExist", "区组不存在", "區組不存在"} },
				{3002, new[]{"RoleNotExist", "角色不存在", "角色不存在"} },
				{3003, new[]{"ProductNotExist", "商品不存在", "商品不存在"} }
			};
		}

		protected Error Response;

		protected Func<GameServerConfig, DData, DData> RoleResolver;
		protected Func<DData, DData> OrderResolver;

		protected HttpEmallService()
		{
			RoleResolver = ResolveRole;
			OrderResolver = ResolveOrder;
		}

		protected abstract string Channel { get; }

		protected abstract string Store { get; }

		protected abstract string GetSecret(int appId = 0);

		protected abstract DData ResolveRole(GameServerConfig config, DData data);

		protected abstract DData ResolveOrder(DData data);

		protected async ETTask<string> GetRoleInfoAsync(string role,
														string resultKey = "data")
		{
			DData response = await QueryRoleAsync(role, RoleResolver);
			if (!ErrType.IsSuccess(response))
			{
				string message = ErrType.GetErrorDesc(response);
				if (message == "User_Player_Not_Found")
				{
					return Response.RoleNotExist;
				}
				return Response.Failure(message);
			}
			return Response.Result(response, resultKey);
		}

		protected async ETTask<string> GetRoleListAsync(string account, 
														string resultKey = "data")
		{
			object response = await QueryRoleListAsync(account, RoleResolver);
			
			if (response is DData data)
			{
				if (!ErrType.IsSuccess(data))
				{
					string message = ErrType.GetErrorDesc(data);
					if (message == "User_Player_Not_Found")
					{
						return Response.RoleNotExist;
					}
					return Response.Failure(message);
				}
				return Response.UnknowError;
			}
			return Response.Result(response, resultKey);
		}

		protected async ETTask<string> GetProductListAsync(string role, 
														string resultKey = "data")
		{
			GameServerConfig config = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(role));
			DData response = await InnerCommand.Send(config.InnerIPPort, 3003, new DData("role", role, "store", Store));
			if (!ErrType.IsSuccess(response))
			{
				string message = ErrType.GetErrorDesc(response);
				if (message == "User_Player_Not_Found")
				{
					return Response.RoleNotExist;
				}
				return Response.Failure(message);
			}
            List<DData> products = response.QueryDataList("list");
            return Response.Result(products, resultKey);
		}

		protected async ETTask<string> BuildOrderAsync(string role, 
														string product, 
														string currency, 
														int price = 0, 
														int pay = 0, 
														string resultKey = "data")
		{
			GameServerConfig config = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(role));
			DData response = await BuildOrderAsync(config, BuildOrderArgs(role, product, currency, price, pay));
			if (!ErrType.IsSuccess(response))
			{
				return BuildOrderErrorResponse(response);
			}
			DData order = OrderResolver(response);
			return Response.Result(order, resultKey);
		}

		protected DData BuildOrderArgs(string role,
										string product,
										string currency,
										int price = 0,
										int pay = 0,
										string orderId = null,
										string account = null)
		{
			var args = new DData(8);
            args.Set("role", role);
            args.Set("store", Store);
			args.Set("product", product);
			args.Set("currency", currency);
			args.Set("price", price);
			args.Set("pay", pay);
			args.Set("orderId", orderId);
			args.Set("account", account);
			return args;
		}

		protected string BuildOrderErrorResponse(DData response)
		{
			string message = ErrType.GetErrorDesc(response);
			if (message == "User_Player_Not_Found")
			{
				return Response.RoleNotExist;
			}
			if (message == "Charge_BadProduct")
			{
				return Response.ProductNotExist;
			}
			if (message == "Charge_BadPrice")
			{
				return Response.InvalidPrice;
			}
			return Response.Failure(message);
		}

		protected ETTask<DData> BuildOrderAsync(GameServerConfig config, DData order)
		{
			return InnerCommand.Send(config.InnerIPPort, 3004, order);
		}

		protected async ETTask<string> NotifyCharged(string encryptAddress, DData args)
		{
			try
			{
				IPEndPoint address = IPEndPoint.Parse(Security.Decrypt64(encryptAddress, null));
				var s = new DData("store", Store, "data", args);
				var response = await InnerCommand.Send(address, 5003, s);
				if (ErrType.IsSuccess(response))
				{
					return response.QueryString("result");
				}
			}
			catch (Exception error)
			{
				Log.Error(error);
			}
			return Response.UnknowError;
		}

		protected bool CheckSign(string module, 
								 DData args, 
								 string secret, 
								 string signKey = "sign")
		{
			string sign = args.QueryString(signKey);
			if (string.IsNullOrEmpty(sign))
			{
				Log.Info($"{GetType().Name}.{module} missing the sign");
				return false;
			}

			var keys = new List<string>(args.Keys);
			keys.Remove(signKey);
			keys.Sort();

			var newData = new DData(keys.Count);
			foreach (string key in keys)
			{
				object value = args.Query(key);
				if (string.Empty.Equals(value))
				{
					continue;
				}
				newData.Set(key, value);
			}

			string compute = BuildSign(newData, secret);
			if (compute != sign)
			{
				Log.Info($"{GetType().Name}.{module} not match the sing ({compute}/{sign})");
				return false;
			}
			return true;
		}

		protected virtual string BuildSign(DData args, string secret)
		{
			return Security.MD5(args.ToHttpParam() + "&" + secret);
		}

		protected string BuildAccount(string userId,
									  int appId = 0,
									  string channelId = null)
		{
			return ChannelHelper.FormatAccount(userId, Channel);
		}

		protected DData GetRequestData(System.Net.HttpListenerRequest request, string module) 
		{
			DData data = GetRequestData(request);
			if (Tracer.Http.EnableEmall)
			{
				Log.Info($"{GetType().Name} {module}: {data}");
			}
			return data;
		}
    }
}
#endif
