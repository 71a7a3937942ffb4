/*
 * Default handler with the base behaviour; unknown handler names fall back to it.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 通用商店
	/// </summary>
	public class Shop_Common : AShopHandler
	{
		public Shop_Common(ShopsConfig config) : base(config)
		{
		}
	}
}
