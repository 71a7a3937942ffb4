/*
 * Grants a role's finished, unclaimed, non-free theme tasks on close in two passes, ordinary tasks
 * first and then the task with TaskId 129, merged into one bonus send.
 */
using ETModel;

namespace ETHotfix
{
	public class Theme_CampWarTask : Theme_ExpiredTask
	{
		protected override void DoExpireTaskBonus(Role role, Theme theme, bool expired = true)
		{
			// Nothing is granted when the theme has no task table.
			if (theme.GetTasks() is not { } tasks)
			{
				return;
			}

			var infos = BonusInfos.Create();
			CollectExpiredTaskBonus(role, theme, infos, false, expired);
			CollectExpiredTaskBonus(role, theme, infos, true, expired);
			if (!infos.IsEmpty)
			{
				SendBonus(role, theme, infos.Export(), expired);
			}
		}

		private void CollectExpiredTaskBonus(Role role, Theme theme, BonusInfos infos, bool cumulative, bool expired)
		{
			foreach (var (taskNo, taskCfg) in theme.GetTasks())
			{
				var isCumulative = taskCfg.TaskId == 129;
				if (isCumulative != cumulative)
				{
					continue;
				}

				if (taskCfg.IsFree)
				{
					continue;
				}

				if (theme.IsTaskBonused(taskNo))
				{
					continue;
				}

				if (!theme.IsTaskFinish(taskNo))
				{
					continue;
				}

				// Marked claimed before collecting, so the IsTaskBonused check skips this task on
				// any later pass.
				theme.SetTaskBonused(taskNo, true);
				LogTask(role, taskNo, expired, false);
				infos.Add(taskCfg.GetBonusInfos());
			}
		}
	}
}
