using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One goods row of the race draw shop. Only its category names it, so it reads no columns of its own.
	/// </summary>
	public class RaceDrawShopConfig : PlayShopConfig
	{
	}
}
