/*
 * ThemeWelcomeBackBase subtype with no added members beyond its constructor.
 */
namespace ETModel
{
	public class ThemeWelcomeBack : ThemeWelcomeBackBase
	{
		public ThemeWelcomeBack(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
