namespace ETHotfix
{
	using ETModel;

	/// <summary>
	/// 台服折扣商城: the store of the /zkmall/ web mall's orders, its products the EmallZKConfig rows
	/// </summary>
	public class StoreZK : StoreQian
	{
		public override string Name => "zk";

		public override EmallConfigCategory MallCategory => EmallZKConfigCategory.Instance;
	}
}
