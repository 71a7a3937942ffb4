namespace ETHotfix
{
	using ETModel;

	/// <summary>
	/// 日服商城: the store of the /jpmall/ web mall's orders, its products the EmallJPConfig rows
	/// </summary>
	public class StoreJP : StoreQian
	{
		public override string Name => "jp";

		public override EmallConfigCategory MallCategory => EmallJPConfigCategory.Instance;
	}
}
