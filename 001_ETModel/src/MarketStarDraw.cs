/*
 * ThemeDrawTask subtype with no added members; AnniversaryCake builds on it.
 */
namespace ETModel
{
	public class MarketStarDraw : ThemeDrawTask
	{
		public MarketStarDraw(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
