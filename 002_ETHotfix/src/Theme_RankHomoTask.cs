/*
 * Adds to Theme_Rank one shared progress counter. At initialisation, the pool entry of task row 1
 * becomes the task kind. Each finished task of that kind whose argument matches then adds its
 * value to the player's ProgValue. At close, each tier whose Cond the counter reaches and that is
 * still unclaimed is flagged and paid in one mail.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 带排行的同类任务主题（同 Theme_HomoTask）：各档任务同一任务类型，进度累计在 ProgValue，
	/// 活动结束时补发进度已达到的未领取档位
	/// </summary>
	public class Theme_RankHomoTask : Theme_Rank
	{
		protected ThemeTaskPoolConfig m_TaskType;
		protected ThemeTaskConfig m_Task;

		protected override void OnInitialized()
		{
			var category = Config.GetTaskCategory();
			// Only row 1 is read. Without a task table or row 1, no handler is registered and
			// progress never counts.
			var task = category?.Get(1);
			if (task == null)
			{
				return;
			}

			this.m_Task = task;
			this.m_TaskType = task.Task;
			SingleComponent<ThemeComponent>.Instance.Register(OnTaskFinish);
		}

		private void OnTaskFinish(Role role, int taskId, int value, int taskArg)
		{
			if (this.m_TaskType == null || taskId != this.m_TaskType.Id)
			{
				return;
			}

			var theme = role.GetTheme(Index);
			if (theme != null && IsTaskArgMatch(this.m_TaskType, this.m_Task.TaskArg, taskArg))
			{
				theme.AddProgressValue(value);
			}
		}

		protected override void OnClose(Role role, Theme theme)
		{
			if (IsServerActivated(theme))
			{
				DoExpireTaskBonus(role, theme);
			}
		}

		protected override void DoExpireTaskBonus(Role role, Theme theme, bool expired = true)
		{
			var configs = theme.GetTasks();
			if (configs == null)
			{
				return;
			}

			var infos = BonusInfos.Create();
			var progress = theme.ProgValue;
			foreach (var (no, taskConfig) in configs)
			{
				// Example: ProgValue 250 with Conds 100, 200 and 300 pays the first two tiers if
				// unclaimed.
				if (progress < taskConfig.Cond || theme.IsTaskBonused(no))
				{
					continue;
				}

				// Flagged before paying, so a later close or step does not pay the tier again.
				theme.SetTaskBonused(no, true);
				LogTask(role, no, expired, false);
				infos.Add(taskConfig.GetBonusInfos());
			}

			if (!infos.IsEmpty)
			{
				SendBonus(role, theme, infos.Export(), expired);
			}
		}
	}
}
