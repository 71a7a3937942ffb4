/*
 * Purchasable theme whose constructor switches progress storage to s_ProgValue6.
 */
namespace ETModel
{
	public class ThemeDailyGift : Theme, IShopPurchasable
	{
		public ThemeDailyGift(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
			ProgFragValue = s_ProgValue6;
		}
	}
}
