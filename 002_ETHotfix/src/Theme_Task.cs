/*
 * Registers AddTaskProgress with the ThemeComponent at init; on close, a server-activated theme
 * pays the role's finished, unclaimed task bonuses.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 任务主题：接收任务进度，活动结束时补发已完成未领取的任务奖励
	/// </summary>
	public class Theme_Task : AThemeHandler
	{
		protected override void OnInitialized()
		{
			SingleComponent<ThemeComponent>.Instance.Register(AddTaskProgress);
		}

		protected override void OnClose(Role role, Theme theme)
		{
			if (IsServerActivated(theme))
			{
				DoExpireTaskBonus(role, theme);
			}
		}
	}
}
