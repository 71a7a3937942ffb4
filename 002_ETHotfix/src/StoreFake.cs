/*
 * Test channel that acts as its own payment platform. When enabled, ClientNotify builds a
 * successful callback with a generated order id and a matching sign, waits one second and sends it
 * to the client's notifyUrl. That request then goes through Verify, CheckSign and CheckBill.
 * CheckBill compares product and price with the stored order and settles the bill as Paid or
 * Failed.
 */
namespace ETHotfix
{
	using System;
	using ETModel;

	/// <summary>
	/// 测试充值
	/// </summary>
	public class StoreFake : AStore
	{
		/// <summary>
		/// Turned on by the App.SupportFakeStore setting.
		/// </summary>
		public override bool Available => App.SupportFakeStore;
		public override string Name => "fake";

		/// <summary>
		/// Makes RegisterCore return notifyUrl, which ClientNotify later calls.
		/// </summary>
		protected override bool SupportClientNotify { get { return true; } }
		/// <summary>
		/// Only players whose channel type is GameChannel.None may use it.
		/// </summary>
		public override bool CheckAvailable(Role role)
		{
			//fake渠道:GM功能不作处理.
			return Available && role.Player.ChannelType == GameChannel.None;
		}

		protected override string GetBillNo(DData args)
		{
			return args.QueryString("billNo");
		}
		protected override bool CheckSign(DData args)
		{
			string billNo = args.QueryString("billNo");
			string orderId = args.QueryString("orderId");
			int price = args.QueryInt("thirdAmount");
			// ClientNotify builds the sign with the same BuildSign, so callbacks it creates pass
			// this check.
			string signed = BuildSign(billNo, orderId, price, args.QueryString("result"));
			if (signed != args.QueryString("sign"))
			{
				Trace("Bill {0} bad sign({1}) with args: {2}", billNo, signed, args);
				return false;
			}
			return true;
		}

		protected override async ETTask<string> CheckBill(OrderLog order, DData args)
		{
			//商品确认
			string product1 = ToLocalProduct(0, args.QueryString("productId"));
			if (product1 != order.Product)
			{
				Trace("Bill {0} product({1}/{2}) is invalid.", order.BillNo, order.Product, product1);
				return RESULT(ErrorCode.Product);
			}

			//价格确认
			int price1 = Convert.ToInt32(float.Parse(args.QueryString("thirdAmount")!));
			int price2 = order.GetPrice();
			if(price2 != price1)
			{
				Trace("Bill {0} bad charge price({1}/{2})", order.BillNo, price2, price1);
				return RESULT(ErrorCode.Price);
			}

			string orderId = args.QueryString("orderId");
			// Any result other than "success" still updates the bill, but as Failed, which skips
			// delivery.
			int state = args.QueryString("result") == "success" ? OrderState.Paid : OrderState.Failed;
			string memo = args.QueryString("payload");
			await UpdateBill(order, orderId, Name, order.Currency, price1, state, memo);
			return RESULT(ErrorCode.Success); //相当于开启到账流程
		}

		/// <summary>
		/// 客户端通知
		/// </summary>
		public override async ETTask<DData> ClientNotify(Role role, DData args)
		{
			if (!CheckAvailable(role))
			{
				return ResponseUtil.CommonError("NotOpen");
			}
			string billNo = args.QueryString("billNo");
			string orderId = RadixHelper.UID(IdGenerater.GenerateId());
			int price = args.QueryInt("price");

			var data = new DData();
			data.Set("billNo", billNo);
			data.Set("orderId", orderId);
			data.Set("thirdAmount", price);
			data.Set("productId", args.QueryString("itemId"));
			data.Set("result", "success");
			data.Set("extend", GetChargeSever());
			data.Set("sign", BuildSign(billNo, orderId, price, "success"));

			string url = args.QueryString("notifyUrl");
			// Waits 1000 ms before calling; an empty (null) reply becomes Network_Fail.
			await TimerComponent.Instance.WaitAsync(1000);
			string r = await HttpX.GetAsync(data.BuilHttpUrl(url));
			return r != null ? DData.RestoreJson(r) : ResponseUtil.CommonError("Network_Fail");
		}

		protected override void SignBillNo(Role role, DData data)
        {
			// Does not call the base, so the reply gets no sign field; in stress mode the billNo
			// and charge server are kept on role.Charge.
			if (App.Options.IsStressMode)
			{
				string billNo = data.QueryString("billNo");
				role.Charge.SetString("stress", billNo);
				role.Charge.SetString("notify", GetChargeSever());
			}
		}

		private string BuildSign(string billNo, string orderId, int price, string result)
		{
			return Security.MakeChecksum(billNo, orderId, price, "fakesign");
		}
	}
}
