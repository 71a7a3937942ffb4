namespace ETHotfix
{
	using ETModel;

	/// <summary>
	/// QQ网页支付: the store of the /webpay/ web mall's orders, its products the EmallQQConfig rows
	/// </summary>
	public class StoreQQ : StoreQian
	{
		public override string Name => "qqsy";

		public override EmallConfigCategory MallCategory => EmallQQConfigCategory.Instance;
	}
}
