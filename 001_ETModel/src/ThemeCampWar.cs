/*
 * Theme subtype with no added members; it only forwards its constructor.
 */
namespace ETModel
{
	public class ThemeCampWar : Theme
	{
		public ThemeCampWar(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
