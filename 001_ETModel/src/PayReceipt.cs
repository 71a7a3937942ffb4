/*
 * Holds one payment's details and turns them into a DData and back. ToMail and FromMail use the
 * same keys, so a receipt read back carries the fields that were saved.
 */
namespace ETModel
{
	/// <summary>
	/// 充值凭据：一次到账的商品、礼包与订单；邮件发货时随邮件保存（ToMail/FromMail，键同订单）
	/// </summary>
	public struct PayReceipt
	{
		public string Store;
		public string Product;
		public string GiftType;
		public int GiftId;
		public string OrderId;
		public string BillNo;
		public bool IsFakePay;
		public bool ShipViaMail;
		public bool HideMagic;

		public DData ToMail()
		{
			DData data = new DData();
			data.Set("store", Store);
			data.Set("product", Product);
			// GiftType and GiftId go under the short keys giftt and gifti, and FromMail must read
			// the same names.
			data.Set("giftt", GiftType);
			data.Set("gifti", GiftId);
			data.Set("orderId", OrderId);
			data.Set("billNo", BillNo);
			data.Set("fake", IsFakePay);
			data.Set("mail", ShipViaMail);
			data.Set("magic", HideMagic);
			return data;
		}

		public static PayReceipt FromMail(DData data)
		{
			return new PayReceipt()
			{
				Store = data.QueryString("store"),
				Product = data.QueryString("product"),
				GiftType = data.QueryString("giftt"),
				GiftId = data.QueryInt("gifti"),
				OrderId = data.QueryString("orderId"),
				BillNo = data.QueryString("billNo"),
				IsFakePay = data.QueryBoolean("fake"),
				ShipViaMail = data.QueryBoolean("mail"),
				HideMagic = data.QueryBoolean("magic"),
			};
		}
	}
}
