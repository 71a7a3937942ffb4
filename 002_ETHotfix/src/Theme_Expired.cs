/*
 * On close, grants outstanding bonuses, but only for a server-activated theme.
 */
using ETModel;

namespace ETHotfix
{
	public class Theme_Expired : AThemeHandler
	{
		protected override void OnClose(Role role, Theme theme)
		{
			if (IsServerActivated(theme))
			{
				DoExpiredBonus(role, theme);
			}
		}
	}
}
