/*
 * ThemeAssign subtype with no added state; its constructor only forwards arguments.
 */
namespace ETModel
{
	public class RallyAssign : ThemeAssign
	{
		public RallyAssign(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
