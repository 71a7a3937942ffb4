/*
 * Task theme that also listens for event 10002 and adds each amount times ChargeScore to the
 * role's ThemeFreeHero progress, so an amount of 6 adds 60.
 */
using ETModel;

namespace ETHotfix
{
	public class Theme_FreeHero : Theme_Task
	{
		public const int ChargeScore = 10;

		protected ThemeTaskPoolConfig m_TaskType;
		protected ThemeTaskConfig m_Task;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			Game.EventSystem.Register<Role, int>(10002, RoleRecordCharged);
		}

		protected override void OnDispose()
		{
			Game.EventSystem.UnRegister(10002, new System.Action<Role, int>(RoleRecordCharged));
		}

		private void RoleRecordCharged(Role role, int amount)
		{
			var theme = role.GetTheme<ThemeFreeHero>(ID);
			if (theme == null)
			{
				return;
			}
			theme.ProgValue += amount * ChargeScore;
		}
	}
}
