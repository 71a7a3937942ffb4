/*
 * Welcome-back theme marked IPlayRewardable that adds no state of its own.
 */
namespace ETModel
{
	public class ThemeWelcomeBackCharged : ThemeWelcomeBackBase, IPlayRewardable
	{
		public ThemeWelcomeBackCharged(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
