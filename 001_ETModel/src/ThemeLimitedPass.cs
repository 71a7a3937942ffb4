/*
 * ThemeVip subtype with no added state; its constructor only forwards arguments.
 */
namespace ETModel
{
	public class ThemeLimitedPass : ThemeVip
	{
		public ThemeLimitedPass(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
