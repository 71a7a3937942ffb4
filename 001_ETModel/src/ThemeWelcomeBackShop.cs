/*
 * Exchangeable welcome-back theme whose constructor selects s_ProgValue8 progress storage.
 */
namespace ETModel
{
	public class ThemeWelcomeBackShop: ThemeWelcomeBackBase, IShopExchangeable
	{
		public ThemeWelcomeBackShop(DContainer container, string index, DData db)
			: base(container, index, db)
		{
			ProgFragValue = s_ProgValue8;
		}
	}
}
