/*
 * Task-expiry theme that adds each event-10002 amount to the role's theme progress. Outstanding
 * task bonuses are granted at every step of a server-activated theme as well as on close.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public class Theme_GiftTask : Theme_ExpiredTask
	{
		protected override void OnInitialized()
		{
			Game.EventSystem.Register<Role, int>(10002, RoleRecordCharged);
		}

		protected override void OnDispose()
		{
			Game.EventSystem.UnRegister(10002, new System.Action<Role, int>(RoleRecordCharged));
		}

		protected override void OnStep(Role role, Theme theme)
		{
			if (IsServerActivated(theme))
			{
				DoExpireTaskBonus(role, theme);
			}
		}

		private void RoleRecordCharged(Role role, int amount)
		{
			var theme = role.GetTheme(ID);
			if (theme != null)
			{
				theme.AddProgressValue(amount);
			}
		}
	}
}
