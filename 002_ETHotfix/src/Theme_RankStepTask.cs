using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 按 Step 分期任务的排行主题：每个 Step 补发上一期已完成未领取的任务奖励后，任务进度与领取记录重新开始
	/// </summary>
	public class Theme_RankStepTask : Theme_RankTask
	{
		protected override void OnStep(Role role, Theme theme)
		{
			base.OnStep(role, theme);
			Theme.TaskProgValue.Clear(theme);
			Theme.TaskBonusFlag.Clear(theme, theme.GetMaxTaskId());
		}
	}
}
