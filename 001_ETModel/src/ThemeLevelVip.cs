/*
 * A purchasable ThemeRewardable whose constructor switches ProgFragValue to s_ProgValue2.
 */
namespace ETModel
{
	public class ThemeLevelVip : ThemeRewardable, IShopPurchasable
	{
		public ThemeLevelVip(DContainer container, string index, DData db) 
			: base(container, index, db)
		{
			ProgFragValue = s_ProgValue2;
		}
	}
}
