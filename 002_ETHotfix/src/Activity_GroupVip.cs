/*
 * Pays task rewards where VIP status is decided per task group by InVip. DoBonusTask claims one
 * finished task. In a VIP group, it gives the VIP-only part when the basic part was already
 * claimed, or the full bonus otherwise, and sets the VIP flag, plus the basic flag when the
 * activity has a basic track. Outside VIP, it gives the basic part. DoBonusTaskAll applies the
 * same rules to one group, or to every group when the group is 0 or negative, and merges
 * everything into one grant.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public class Activity_GroupVip : AActivityHandler
	{
		public override string DoBonusTask(Role role, int task)
		{
			ActivityGroupVip activity = role.GetActivity<ActivityGroupVip>(ID);
			if (activity == null)
			{
				return Activity.Message.Expired;
			}

			ActivityTaskConfig config = activity.GetTaskConfig(task);
			// An unknown task id and an unfinished task both return NotFinish.
			if (config == null || !activity.IsTaskFinish(task))
			{
				return Activity.Message.NotFinish;
			}

			if (activity.InVip(config.Group))
			{
				if (activity.IsTaskVipBonused(task))
				{
					return Activity.Message.Bonused;
				}

				List<BonusInfo> infos;
				// Taking the basic part first and then the VIP part gives the same total as taking
				// the full bonus at once.
				if (activity.HasBasicBonus && activity.IsTaskBonused(task))
				{
					infos = config.GetVipBonusInfos();
				}
				else
				{
					infos = config.GetBonusInfos();
				}

				activity.SetTaskVipBonused(task);
				if (activity.HasBasicBonus)
				{
					activity.SetTaskBonused(task);
				}

				role.GiveBonus(infos, Name);

				LogTask(role, activity, task, false, true);
			}
			else
			{
				// Outside a VIP group, only the basic flag is checked and set.
				if (activity.IsTaskBonused(task))
				{
					return Activity.Message.Bonused;
				}

				activity.SetTaskBonused(task);
				role.GiveBonus(config.GetBasicBonusInfo(), Name);

				LogTask(role, activity, task, false);
			}
			return null;
		}

		public override string DoBonusTaskAll(Role role, int group)
		{
			ActivityGroupVip activity = role.GetActivity<ActivityGroupVip>(ID);
			if (activity == null)
			{
				return Activity.Message.Expired;
			}
			BonusInfos bonus = BonusInfos.Create();

			ActivityTaskConfigCategory category = activity.GetTaskCategory();
			// A positive group claims that group only; any other value walks all groups in the
			// category.
			if (group > 0)
			{
				TryBonusTaskGroup(role, activity, bonus, category, group);
			}
			else
			{
				Dictionary<int, List<ActivityTaskConfig>> groupTasks = category.GetGroupTasks();
				foreach (var g in groupTasks.Keys)
				{
					TryBonusTaskGroup(role, activity, bonus, category, g);
				}
			}

			if (bonus.IsEmpty)
			{
				return Activity.Message.AllBonused;
			}

			role.GiveBonus(bonus.Export(), Name);
			return null;
		}

		protected void TryBonusTaskGroup(Role role, ActivityGroupVip activity, BonusInfos infos, ActivityTaskConfigCategory category, int group)
		{
			if (activity.InVip(group))
			{
				int lower = category.GetLower(group);
				int upper = category.GetUpper(group);
				// FirstFalse on the VIP flags gives the first VIP-unclaimed index; a value past
				// upper means the group's VIP rewards are all taken.
				int index = Activity.TaskVipBonusFlag.FirstFalse(activity, upper, lower);
				if (index <= upper)
				{
					for (int i = index; i <= upper; i++)
					{
						if (!activity.IsTaskFinish(i))
						{
							break;
						}
						if (activity.IsTaskVipBonused(i))
						{
							continue;
						}

						ActivityTaskConfig config = category.Get(i);
						if (activity.HasBasicBonus && activity.IsTaskBonused(i))
						{
							infos.Add(config.GetVipBonusInfos());
						}
						else
						{
							infos.Add(config.GetBonusInfos());
						}
						activity.SetTaskVipBonused(i);
						if (activity.HasBasicBonus)
						{
							activity.SetTaskBonused(i);
						}

						LogTask(role, activity, i, false, true);
					}
				}
			}
			else if (activity.HasBasicBonus)
			{
				int lower = category.GetLower(group);
				int upper = category.GetUpper(group);
				// The basic track uses its own flags, so a group can move from basic claims to VIP
				// claims later without paying the basic part twice.
				int index = Activity.TaskBonusFlag.FirstFalse(activity, upper, lower);
				if (index <= upper)
				{
					for (int i = index; i <= upper; i++)
					{
						if (!activity.IsTaskFinish(i))
						{
							break;
						}
						if (!activity.IsTaskBonused(i))
						{
							ActivityTaskConfig config = category.Get(i);
							infos.Add(config.GetBasicBonusInfo());
							activity.SetTaskBonused(i);

							LogTask(role, activity, i, false);
						}
					}
				}
			}
		}
	}
}
