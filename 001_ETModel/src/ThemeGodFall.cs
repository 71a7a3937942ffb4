/*
 * Theme subtype with no added members; it only forwards its constructor arguments.
 */
namespace ETModel
{
	public class ThemeGodFall : Theme
	{
		public ThemeGodFall(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
