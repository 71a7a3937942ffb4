/*
 * ThemeAssign subtype with no added state; its constructor only forwards arguments.
 */
namespace ETModel
{
	public class YummyDisplay : ThemeAssign
	{
		public YummyDisplay(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
