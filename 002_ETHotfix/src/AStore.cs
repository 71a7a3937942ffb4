/*
 * Base class for payment channels. It registers bills with the world charge server, stores the
 * local order and returns the data the client needs to pay. It also checks channel callbacks
 * through a fixed series of checks before the subclass's CheckBill settles the bill, usually
 * through UpdateBill. The offline mall ("emall") part lists, registers, grants, consumes and
 * refunds products from MallCategory. Subclasses supply Name, CheckSign, GetBillNo and CheckBill,
 * and may change product mapping, bill signing and the result format.
 */
namespace ETHotfix
{
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using ETModel;
	using MongoDB.Driver;

	public abstract class AStore : IStore
	{
		/// <summary>
		/// Codes passed to RESULT: the base writes them as {"code": n}, and StoreHive maps them to
		/// its own result_code replies.
		/// </summary>
		public class ErrorCode
		{
			//订单成功
			public const int Success = 0;
			//不可用
			public const int NoAvailable = 1;
			//请求参数错误
			public const int Argument = 2;
			//签名验证失败
			public const int Signature = 3;
			//订单不存在
			public const int NotExist = 4;
			//验签失败
			public const int Checksum = 5;
			//商品不存在
			public const int Product = 6;
			//价格错误
			public const int Price = 7;
			//订单状态及逆
			public const int StatusFailure = 8;
			//服务异常
			public const int System = 99;
		}

		/// <summary>
		/// Callback address, built once per instance from the proxy's HTTP address and Name, e.g.
		/// ".../store/fake" for StoreFake; Register returns it to clients and StoreHive sends
		/// verified payloads to it.
		/// </summary>
		protected readonly string NotifyUrl;

		/// <summary>
		/// 渠道名
		/// </summary>
		public abstract string Name { get; }
		public AStore()
		{
			// Name is read here in the base constructor, before any subclass constructor body
			// runs, so an override must not depend on state that the subclass constructor sets.
			NotifyUrl = $"{((AServerConfig)App.Config.ProxyServer).HttpAddress}/store/{Name}";
		}
		public virtual bool Available { get { return true; } }
		/// <summary>
		/// Null unless overridden. GetMallProducts and RegisterMall check for null, but BonusMall
		/// and the receipt forms of ConsumeMall and RefundMall call it directly, so they need a
		/// store that overrides it.
		/// </summary>
		public virtual EmallConfigCategory MallCategory { get; }
	

		/// <summary>
		/// 客户端通知处理
		/// </summary>
		protected virtual bool SupportClientNotify { get { return false; }  }

		/// <summary>
		/// The base ignores the role; StoreFake also limits it by channel type.
		/// </summary>
		public virtual bool CheckAvailable(Role role)
		{
			return Available;
		}

		/// <summary>
		/// 检查请求是否合法
		/// </summary>
		protected abstract bool CheckSign(DData args);

		/// <summary>
		/// 订单号提取
		/// </summary>
		protected abstract string GetBillNo(DData args);

		/// <summary>
		/// 订单验证并发货
		/// </summary>
		protected abstract ETTask<string> CheckBill(OrderLog order, DData args);

		/// <summary>
		/// 注册计费订单
		/// </summary>
		public ETTask<DData> Register(Role role, string currency, string product, int price, string giftType, int giftId, string giftName)
		{
			// Plain registration: pay is 0, and there is no external orderId or GM account.
			return RegisterCore(role, currency, product, price, 0, giftType, giftId, giftName);
		}

		/// <summary>
		/// The world server creates the bill first; a failed reply is returned unchanged, and
		/// nothing is stored locally.
		/// </summary>
		protected async ETTask<DData> RegisterCore(Role role, string currency, string product, int price, int pay, string giftType, int giftId, string giftName, string orderId = null, string account = null)
        {
			//无法获取平台方的标记(应当保存至渠道服订单表?)
			bool isSandbox = role.SerProfile.IsSandbox;
			DData result = await RegisterBillNo(role, currency, product, giftType, giftId, price, pay, orderId, account, isSandbox);
			if (!ErrType.IsSuccess(result))
			{
				return result;
			}

			// Stores the order with the billNo and the price from the world server's reply, not
			// the price the caller passed in.
			await OrderComponentSystem.Build(OrderComponent.Instance, role, Name, result.QueryString("billNo"), product, currency, result.QueryInt("price"), giftType, giftId, giftName);

			if (SupportClientNotify)
			{
				result.Set("notifyUrl", NotifyUrl);  //客户端支持主动通告
			}

			// extend carries the encrypted inner address of the charge server; StoreFake's
			// ClientNotify sends the same value in its callback.
			result.Set("extend", GetChargeSever());
			// A player without a User maps with app id 0, which StoreHive's table lacks, so it
			// falls back to the base mapping.
			result.Set("product", ToRemoteProduct(role.Player.User?.AppId ?? 0, product));
			result.Set("currency", currency);

			// Signing comes last because StoreHive signs price and billNo from this reply and
			// encodes the whole finished reply into iapPayload.
			SignBillNo(role, result);

			return result;
		}

		/// <summary>
		/// 关联计费服务地址
		/// </summary>
		protected static string GetChargeSever()
		{
			return Security.Encrypt64(((AServerConfig)App.Config.ChargeServer).InnerAddress);
		}

		/// <summary>
		/// 本地商品ID映射到远程计费平台的商品ID
		/// </summary>
		protected virtual string ToRemoteProduct(int appId, string product)
		{
			return ChargeConfig.ToRemoteProduct(product);
		}

		/// <summary>
		/// 远程商品ID映射到本地商品ID
		/// </summary>
		protected virtual string ToLocalProduct(int appId, string remoteProduct)
		{
			return ChargeConfig.ToLocalProduct(remoteProduct);
		}

		/// <summary>
		/// 计费订单签名
		/// </summary>
		protected virtual void SignBillNo(Role role, DData data)
		{
			//值来自于插入后的数据.其中与渠道相关的需要做特殊处理.如果是SDK中心统一付费; 就不需要做处理.
			data.Set("sign", string.Empty);
		}

		/// <summary>
		/// 创建计费账单
		/// </summary>
		protected async ETTask<DData> RegisterBillNo(Role role, string currency, string product, string giftType, int giftId, int price, int pay, string orderId, string account, bool isSandbox)
		{
			// A GM account string is split into account and channel, used only when the player's
			// own values are null.
			string gmAcc = null, gmChannel = null; //Gm账号
			if (!string.IsNullOrEmpty(account))
			{
				gmAcc = ChannelHelper.GetAccount(account);
				gmChannel = ChannelHelper.GetChannel(account);
			}

			// The capacity 13 matches the 13 fields set below.
			DData charge = new DData(13);
			charge.Set("account", role.Player.AccountR ?? gmAcc); //优先读取Account的真实标记
			charge.Set("channel", role.Player.Channel ?? gmChannel);
			charge.Set("guid", role.Guid);
			charge.Set("name", role.Name);
			charge.Set("dist", App.DistId);
			charge.Set("currency", currency);
			charge.Set("product", product);
			charge.Set("giftt", giftType);/// 折扣礼包type 值字符串类型; 列 1(框架碎用)、Emall(折扣商店)、emallend(折扣商店到期):
			charge.Set("gifti", giftId);/// 折扣礼包id 值为一个int类型数值; 列 Emall、emallend 会输入 id值 可用来区别选中那个商品
			charge.Set("price", price);
			charge.Set("pay", pay);
			charge.Set("orderId", orderId);
			charge.Set("sandbox", isSandbox);
			// The reply is returned as is; RegisterCore checks it with ErrType.IsSuccess and reads
			// billNo and price from it.
			DData world = await InnerCommand.Send(AppType.WorldChargeServer, IMSGID.CMD_G2C_REGISTER_BILL, charge);
			return world;

		}

		/// <summary>
		/// 校验订单
		/// </summary>
		public virtual async ETTask<string> Verify(DData args)
        {
			// The checks run in order and each failure returns that step's code through RESULT;
			// any exception, including one from CheckBill, becomes ErrorCode.System.
			try
            {
				if (!Available)
                {
					Trace("No Available.");
					return RESULT(ErrorCode.NoAvailable);
				}
				if (args == null)
                {
					Trace("Argument is null.");
					return RESULT(ErrorCode.Argument);
				}
				// The signature is checked before the bill is looked up, so badly signed requests
				// never reach the database.
				if (!CheckSign(args))
				{
					return RESULT(ErrorCode.Signature);
				}

				string billNo = GetBillNo(args);
				if (string.IsNullOrEmpty(billNo))
                {
					Trace("Bill {0} not exist.", billNo);
					return RESULT(ErrorCode.NotExist);
				}
				OrderLog order = await ChargeServerComponent.Instance.QueryAsync(billNo);
				if (order == null)
                {
					Trace("Bill {0} not exist.", billNo);
					return RESULT(ErrorCode.NotExist);
				}

				// UpdateBill stores a checksum made the same way, so a record whose fields no
				// longer match it is refused.
				string checksum = ChargeServerComponentSystem.MakeChecksum(ChargeServerComponent.Instance, order);
				if (checksum != order.Checksum)
                {
					Trace("Bill {0} bad checksum({1}/{2}).", billNo, order.Checksum, checksum);
					return RESULT(ErrorCode.Checksum);
				}

				// A bill no longer in Build state returns Success, so a repeated callback is
				// acknowledged without running CheckBill again.
				if (order.State != OrderState.Build)
                {
					Trace("Bill {0} already handled with state({1}).", billNo, order.State);
					return RESULT(ErrorCode.Success);
				}

				string result = await CheckBill(order, args);
				return result;
			}
			catch (System.Exception e)
            {
				Log.Error($"Store({Name}) verify fail, with args: {args}\n, with exception:{e}");
				return RESULT(ErrorCode.System);
			}
         
		}

		/// <summary>
		/// 客户端支持主动通告处理。注意：需要检查订单状态避免重复付费
		/// </summary>
		public virtual ETTask<DData> ClientNotify(Role role, DData args)
        {
			// StoreFake and StoreHive override this; other stores throw.
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// 道具发送
		/// </summary>
		public virtual ETTask<string> Reward(DData args)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// 退款回调处理
		/// </summary>
		public virtual ETTask<DData> Refund(Role role, DData args)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// 获取元宝(离线商城)
		/// </summary>
		public virtual List<DData> GetMallProducts(Role role, DData args)
        {
			// Returns null when the store has no mall, otherwise one {id, name, price} entry for
			// each config visible to the role.
			EmallConfigCategory category = MallCategory;
			if (category == null)
			{
				return null;
			}

			List<DData> list = new (category.Count);
			foreach (EmallConfig config in category.Values)
			{
				if (config.IsVisible(role))
				{
					DData o = new (3);
					o.Set("id", config.ProductId);
					o.Set("name", config.Name);
					o.Set("price", config.Price);
					list.Add(o);
				}
			}
			return list;
		}

		/// <summary>
		/// 购买直接发道具,不需要服务器区服数据.注册订单时会用.
		/// </summary>
		public async ETTask<DData> RegisterMall(Role role, DData args)
		{
			EmallConfigCategory category = MallCategory;
			//配置未找到 配置ID有错误 配置被禁用
			if (category == null)
			{
				return ResponseUtil.CommonError("Charge_BadStore");
			}
			EmallConfig conf = category.GetProduct(args.QueryString("product"));
			if (conf == null || conf.Disable)
			{
				return ResponseUtil.CommonError("Charge_BadProduct");
			}

			// The price is checked only when it is sent: price 0 or missing skips the check, while
			// 600 against a config price of 648 cents returns Charge_BadPrice.
			int priceCent = args.QueryInt("price", 0);		//如果存在prics是支付宝的值;不存在是ios,价格类型统一使用分
			string currency = args.QueryString("currency");  //如果存在currency是支付宝的支付方式; 如果是ios就不存在是人民币. USD 美元...
			if (priceCent > 0 && priceCent != conf.GetPriceCents(currency))
			{
				return ResponseUtil.CommonError("Charge_BadPrice");

			}

			int pay = args.QueryInt("pay", 0);
			string orderId = args.QueryString("orderId");
			string account = args.QueryString("account");

			// The billed price always comes from the config for the currency, not from the
			// request.
			var data = await RegisterMallCore(role, currency, conf.ProductId, conf.GetPriceCents(currency), pay, conf.Id, conf.Name, orderId, account);
			return data;
		}

		/// <summary>
		/// 订单生成成功的情况下
		/// </summary>
		public void BonusMall(Role role, in PayReceipt receipt)
        {
			string product = receipt.Product;
			EmallConfig conf = MallCategory.GetProduct(product);
			if (conf == null)
			{
				Log.Error($"Can't find emall product data of {product}");
				return;
			}

			///直购礼包
			if (conf.IsLimit(role))
			{
				//发放邮件
				if (receipt.ShipViaMail)
				{
					//发送充值聊天广播返回.
					ChargeComponentSystem.SendChargeFinish(role);
					MailComponentSystem.Post(Mail.Personal.Create(EmallConfig.GetExpiredTitle(), EmallConfig.GetExpiredContent(receipt.OrderId, conf.Name))
						.SetCharge(receipt.ToMail()), role.Guid);
				}
				else
				{
					MailComponentSystem.Post(Mail.Personal.Create(EmallConfig.GetExpiredTitle(), EmallConfig.GetExpiredContent(conf.Name)).SetImportant(), role.Guid);
				}
				return;
			}

			//普通礼包
			DData[] assets = conf.GetBonusList();
			// Mail delivery attaches the charge receipt and sends the charge broadcast; only the
			// other branch calls ConsumeMall.
			if (receipt.ShipViaMail)
			{
				if (assets != null && assets.Length > 0)
                {
					//发送充值聊天广播返回.
					ChargeComponentSystem.SendChargeFinish(role);
					MailComponentSystem.Post(Mail.Personal.Create(conf.Title, conf.Content).SetAttach(assets, "离线商城", true).SetCharge(receipt.ToMail()), role.Guid);
				}
			}
			else 
			{
				if (assets != null && assets.Length > 0)
                {
					MailComponentSystem.Post(Mail.Personal.Create(conf.Title, conf.Content).SetAttach(assets, "离线商城", true).SetImportant(), role.Guid);
				}
				ConsumeMall(role, conf);
			}

			// Recording happens only for normal products that reached this point.
			conf.Record(role);
		}

		/// <summary>
		/// 订单生成成功的情况下 只增加服务器卡片仓库数据; 不结算充值数据
		/// </summary>
		public void ConsumeMall(Role role, in PayReceipt receipt)
        {
			string product = receipt.Product;
			EmallConfig conf = MallCategory.GetProduct(product);
			if (conf == null)
			{
				Log.Error($"Can't find emall product data of {product}");
				return;
			}
			ConsumeMall(role, conf);
			return;
		}

		private void ConsumeMall(Role role, EmallConfig config)
        {
			// Voucher products are recorded as real charges; others go through RecordCharged with
			// false.
			if (config.IsVoucher)
			{
				ChargeComponentSystem.RecordRealCharged(ChargeComponent.Instance, role, config.Price, config.GetVoucher());
			}
			else 
			{
				ChargeComponentSystem.RecordCharged(ChargeComponent.Instance, role, config.Price, config.GetVoucher(), false);
			}
		}

		public void RefundMall(Role role, in PayReceipt receipt)
        {
			string product = receipt.Product;
			EmallConfig conf = MallCategory.GetProduct(product);
			if (conf == null)
            {
				Log.Error($"Can't find emall product data of {product}");
				return;
			}

			conf.Refund(role);
		}

		/// <summary>
		/// 购买直接发道具,不需要服务器区服的数据.
		/// </summary>
		protected virtual ETTask<DData> RegisterMallCore(Role role, string currency, string product, int price, int pay, int giftId, string giftName, string orderId, string account)
        {
			// Mall bills are registered with gift type "emall" and the config id and name as gift
			// details.
			return RegisterCore(role, currency, product, price, pay, "emall", giftId, giftName, orderId, account);
		}


		/// <summary>
		///  更新订单
		/// </summary>
		protected async ETTask UpdateBill(OrderLog order, string orderId, string payMode, string currency, int paid, int state, string memo = null)
		{
			// The fields are set in memory first, so the checksum below covers their new values.
			order.OrderId = orderId;
			order.PayMode = payMode;
			order.DealCurrency = currency;
			order.DealPrice = paid;
			order.State = state;
			order.Memo = memo;
			order.Time = DateMgr.Game.NowFormat;
			order.Checksum = ChargeServerComponentSystem.MakeChecksum(ChargeServerComponent.Instance, order);

			UpdateDefinition<OrderLog> update = OrderLog.Updater
				.Set(x => x.OrderId, order.OrderId)
				.Set(x => x.DealCurrency, order.DealCurrency)
				.Set(x => x.DealPrice, order.DealPrice)
				.Set(x => x.PayMode, order.PayMode)
				.Set(x => x.State, order.State)
				.Set(x => x.Memo, order.Memo)
				.Set(x => x.Time, order.Time)
				.Set(x => x.Checksum, order.Checksum);
			// The filter requires State == Build, so a bill that has already left Build is not
			// overwritten by a later update.
			await Mongo.Charge.UpdateAsync<OrderLog>(x => x.Id == order.Id && x.State == OrderState.Build, update);
			OrderOperLog.Log(OrderOperLog.NotifyDone, order.Guid, order.BillNo, orderId, state.ToString());

			// Delivery runs only for Paid; a Failed state is only stored and logged.
			if (state == OrderState.Paid)
			{
				//广播并保存充值记录
				ChargeServerComponentSystem.Delivery(ChargeServerComponent.Instance, order);
			}
		}

		protected virtual string RESULT(int code)
		{
			// E.g. code 5 gives {"code": 5}.
			return $"{{\"code\": {code}}}";
		}

		//跟踪日志
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected void Trace(string msg)
		{
			// Log entries are tagged with the store Name.
			Tracer.Store.Trace(Name, msg);
		}
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected void Trace(string format, params object[] args)
		{
			Tracer.Store.Trace(Name, format, args);
		}

		/// <summary>
		/// The explicit interface members forward to the public methods of the same name.
		/// </summary>
		void IStore.BonusMall(Role role, in PayReceipt receipt)
        {
			BonusMall(role, receipt);
		}
		void IStore.ConsumeMall(Role role, in PayReceipt receipt)
        {
			ConsumeMall(role, receipt);
		}
		void IStore.RefundMall(Role role, in PayReceipt receipt)
        {
			RefundMall(role, receipt);
		}
	}
}
