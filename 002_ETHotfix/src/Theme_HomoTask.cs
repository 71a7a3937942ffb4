/*
 * Task-expiry theme driven by one task definition, the first entry of the theme's task category.
 * Matching task events add their value to progress. On close, every unclaimed tier is granted from
 * the first unclaimed one up to the last that progress reaches.
 */
using ETModel;

namespace ETHotfix
{
	public class Theme_HomoTask : Theme_ExpiredTask
	{
		protected ThemeTaskPoolConfig m_TaskType;
		protected ThemeTaskConfig m_Task;

		protected override void OnInitialized()
		{
			// Without the category, the handler logs an error and never registers OnTaskFinish, so
			// progress never moves.
			var categroy = Config.GetTaskCategory();
			if (categroy == null)
			{
				Log.Error("未找到配置" + Config.Task + "，需要生成对应的服务端代码并重新编译。");
				return;
			}

			var task = categroy.Get(1);
			this.m_Task = task;
			this.m_TaskType = task.Task;
			SingleComponent<ThemeComponent>.Instance.Register(OnTaskFinish);
		}

		private void OnTaskFinish(Role role, int taskId, int value, int taskArg)
		{
			if (taskId != this.m_TaskType.Id)
			{
				return;
			}
			var theme = role.GetTheme(Index);
			if (theme != null)
			{
				// ArgType filters on the event argument: 1 needs it equal to TaskArg, 2 at most
				// TaskArg, 3 at least TaskArg, and any other value accepts all. With TaskArg 5 and
				// ArgType 2, argument 3 counts and argument 7 is ignored.
				if (this.m_TaskType.ArgType > 0)
				{
					switch (this.m_TaskType.ArgType)
					{
						case 1:
						{
							if (taskArg != this.m_Task.TaskArg)
							{
								return;
							}

							break;
						}
						case 2:
						{
							if (taskArg > this.m_Task.TaskArg)
							{
								return;
							}

							break;
						}
						case 3:
						{
							if (taskArg < this.m_Task.TaskArg)
							{
								return;
							}

							break;
						}
					}
				}
				theme.AddProgressValue(value);
			}
		}

		protected override void DoExpireTaskBonus(Role role, Theme theme, bool expired = true)
		{
			var configs = theme.GetTasks();
			if (configs != null)
			{
				var progress = theme.ProgValue;
				var maxNo = theme.GetMaxTaskId();

				var first = theme.FirstUnBonusTask(maxNo);
				if (first > 0)
				{
					var infos = BonusInfos.Create();
					for (var no = first; no <= maxNo; ++no)
					{
						var taskConfig = configs[no];
						// Stops at the first tier progress does not reach, so higher tiers wait
						// even if unclaimed.
						if (progress < taskConfig.Cond)
						{
							break;
						}

						if (!theme.IsTaskBonused(no))
						{
							theme.SetTaskBonused(no, true);
							LogTask(role, no, expired, false);
							infos.Add(taskConfig.GetBonusInfos());
						}
					}

					if (!infos.IsEmpty)
					{
						SendBonus(role, theme, infos.Export(), expired);
					}
				}
			}
		}
	}
}
