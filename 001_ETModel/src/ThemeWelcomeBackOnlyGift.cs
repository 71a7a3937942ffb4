/*
 * Purchasable welcome-back theme that keeps the base's default progress storage.
 */
namespace ETModel
{
	public class ThemeWelcomeBackOnlyGift : ThemeWelcomeBackBase, IShopPurchasable
	{
		public ThemeWelcomeBackOnlyGift(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
