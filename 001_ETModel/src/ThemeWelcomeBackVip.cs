/*
 * Welcome-back theme with no added members beyond its constructor.
 */
namespace ETModel
{
	public class ThemeWelcomeBackVip : ThemeWelcomeBackBase
	{
		public ThemeWelcomeBackVip(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
