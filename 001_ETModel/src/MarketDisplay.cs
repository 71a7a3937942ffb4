/*
 * ThemeAssign subtype with no added state; it only forwards its constructor.
 */
namespace ETModel
{
	public class MarketDisplay : ThemeAssign
	{
		public MarketDisplay(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
