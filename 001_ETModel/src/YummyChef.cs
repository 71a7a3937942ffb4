/*
 * Exchangeable ThemeHomoTask subtype that adds no state beyond its base.
 */
namespace ETModel
{
	public class YummyChef : ThemeHomoTask, IShopExchangeable
	{
		public YummyChef(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
