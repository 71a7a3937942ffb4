/*
 * On close of a server-activated theme, grants outstanding bonuses first and then outstanding task
 * bonuses.
 */
using ETModel;

namespace ETHotfix
{
	public class Theme_ExpiredAll : AThemeHandler
	{
		protected override void OnClose(Role role, Theme theme)
		{
			if (IsServerActivated(theme))
			{
				DoExpiredBonus(role, theme);
				DoExpireTaskBonus(role, theme);
			}
		}
	}
}
