/*
 * ThemeDrawTask subtype with no added members; it only forwards its constructor.
 */
namespace ETModel
{
	public class RallyDraw : ThemeDrawTask
	{
		public RallyDraw(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
