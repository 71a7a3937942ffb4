namespace ETHotfix
{
	using ETModel;

	/// <summary>
	/// 韩服Hive网页商店: the store of the /krmall/ web mall's orders, its products the EmallKRConfig rows
	/// </summary>
	public class StoreKR : StoreQian
	{
		public override string Name => "hive_web";

		public override EmallConfigCategory MallCategory => EmallKRConfigCategory.Instance;
	}
}
