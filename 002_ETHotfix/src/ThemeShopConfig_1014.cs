using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One goods row of theme shop 1014. Only its category names it, so it reads no columns of its own.
	/// </summary>
	public class ThemeShopConfig_1014 : ThemeConfig
	{
	}
}
