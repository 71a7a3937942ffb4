/*
 * Tells whether the player's role has a welcome-back main theme that is not expired.
 */
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeExtension
	{
		/// <summary>
		/// 是否在回归活动中：角色有未过期的回归主活动（RoleExtension.GetThemeWelcomeBackMain）
		/// </summary>
		public static bool IsInThemeWelcomeBack(this Player player)
		{
			Theme theme = player.Role.GetThemeWelcomeBackMain();
			return theme != null && !theme.IsExpired();
		}
	}
}
