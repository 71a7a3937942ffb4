/*
 * ThemeTask subtype with no added members; its constructor only forwards arguments.
 */
namespace ETModel
{
	public class RallyPuzzle : ThemeTask
	{
		public RallyPuzzle(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
