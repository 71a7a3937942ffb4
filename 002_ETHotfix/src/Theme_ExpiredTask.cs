/*
 * On close of a server-activated theme, grants only the outstanding task bonuses.
 */
using ETModel;

namespace ETHotfix
{
	public class Theme_ExpiredTask : AThemeHandler
	{
		protected override void OnClose(Role role, Theme theme)
		{
			if (IsServerActivated(theme))
			{
				DoExpireTaskBonus(role, theme);
			}
		}
	}
}
