namespace ETHotfix
{
	using ETModel;

	/// <summary>
	/// 折扣商场
	/// </summary>
	public class StoreEmall : StoreQian
	{
		public override string Name => "emall";
	}
}
