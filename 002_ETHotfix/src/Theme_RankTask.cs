/*
 * Pays completed but unclaimed tasks both at every step and at close, for themes the server
 * activated.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 带排行的任务主题：每个 Step 与活动结束时补发已完成未领取的任务奖励
	/// </summary>
	public class Theme_RankTask : Theme_Rank
	{
		protected override void OnStep(Role role, Theme theme)
		{
			if (IsServerActivated(theme))
			{
				DoExpireTaskBonus(role, theme);
			}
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
