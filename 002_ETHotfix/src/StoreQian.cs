namespace ETHotfix
{
	using ETModel;

	/// <summary>
	/// 付费平台商店: a payment notice names the bill (billNo) and the platform's receipt; the receipt is asked of the
	/// payment verify service (App.BillingUrl; a guess: no file shows this platform's own service or notice, so it is
	/// asked as StoreHive asks Hive's verify, and the verify answer is the check, the notice carrying no sign).
	/// A paid receipt at the order's price pays the order; an unpaid one fails it, the verify's message in its memo.
	/// </summary>
	public abstract class StoreQian : AStore
	{
		protected override bool CheckSign(DData args)
		{
			return !string.IsNullOrEmpty(args.QueryString("receipt"));
		}

		protected override string GetBillNo(DData args)
		{
			return args.QueryString("billNo");
		}

		protected override async ETTask<string> CheckBill(OrderLog order, DData args)
		{
			string receipt = args.QueryString("receipt");
			string text = await HttpX.PostJsonAsync(App.BillingUrl(StoreHive.VERIFY_URL), new DData("purchase_bypass_info", receipt));
			DData verify = string.IsNullOrEmpty(text) ? null : DData.RestoreJson(text);
			if (verify == null || verify.QueryInt("result", -1) != 0)
			{
				string why = verify?.QueryString("result_msg") ?? "no verify answer";
				Trace("Bill {0} receipt {1} not paid: {2}", order.BillNo, receipt, why);
				await UpdateBill(order, receipt, Name, order.Currency, 0, OrderState.Failed, why);
				return RESULT(ErrorCode.StatusFailure);
			}

			int price = verify.QueryInt("hiveiap_price");
			if (price != order.GetPrice())
			{
				Trace("Bill {0} bad charge price({1}/{2})", order.BillNo, order.GetPrice(), price);
				return RESULT(ErrorCode.Price);
			}

			await UpdateBill(order, receipt, Name, order.Currency, price, OrderState.Paid);
			return RESULT(ErrorCode.Success);
		}
	}
}
