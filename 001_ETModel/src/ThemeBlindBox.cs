/*
 * Purchasable theme whose constructor switches progress storage to s_ProgValue2.
 */
namespace ETModel
{
	public class ThemeBlindBox : Theme, IShopPurchasable
	{
		public ThemeBlindBox(DContainer container, string index, DData db) 
			: base(container, index, db)
		{
			ProgFragValue = s_ProgValue2;
		}
	}
}
