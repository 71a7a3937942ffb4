/*
 * A plain Theme marked with the shop exchange and purchase interfaces; it declares no members of
 * its own.
 */
namespace ETModel
{
	/// <summary>
	/// 新春兑换
	/// </summary>
	public class SpringExchange : Theme, IShopExchangeable, IShopPurchasable
	{
		public SpringExchange(DContainer container, string index, DData db) 
			: base(container, index, db)
		{
		}
	}
}
