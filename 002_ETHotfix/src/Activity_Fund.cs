/*
 * Runs a fund activity whose task groups are claimed in order. The claimable group is the
 * activity's ProgValue, not the caller's argument. TryBonusTaskGroup pays the finished tasks of
 * that group, using the VIP flags when the activity is VIP and the basic flags otherwise.
 * TryUpgrade then moves ProgValue to the next group once every VIP flag in the group is set.
 * OnCharged adds a world-level activity charge when the charge number is one of the shared task
 * groups.
 */
using ETModel;

namespace ETHotfix
{
	public class Activity_Fund : AActivityHandler
	{
		public override void OnCharged(Role role, Activity activity, int no)
		{
			if (Config.HasShareTask)
			{
				ActivityTaskConfigCategory category = Config.GetShareTaskCategory();
				if (category != null && category.HasGroup(no))
				{
					((ETModel.World)GameWorld.I).Charge.AddActivityCharged(ID, no);
				}
			}
		}

		public override string DoBonusTaskAll(Role role, int group)
		{
			ActivityFund activity = role.GetActivity<ActivityFund>(ID);
			if (activity == null)
			{
				return Activity.Message.Expired;
			}

			// The requested group is ignored; only the current progress group can be claimed.
			group = activity.ProgValue;

			ActivityTaskConfigCategory category = activity.GetTaskCategory();
			// A ProgValue beyond the configured groups is reported as expired.
			if (!category.HasGroup(group))
			{
				return Activity.Message.Expired;
			}

			BonusInfos bonus = BonusInfos.Create();
			TryBonusTaskGroup(role, activity, bonus, category, group);
			if (bonus.IsEmpty)
			{
				return Activity.Message.AllBonused;
			}

			role.GiveBonus(bonus.Export(), Name);
			TryUpgrade(role, activity, category, group);
			return null;
		}

		protected void TryUpgrade(Role role, ActivityFund activity, ActivityTaskConfigCategory category, int group)
		{
			if (activity.IsVip)
			{
				int lower = category.GetLower(group);
				int upper = category.GetUpper(group);

				int index = Activity.TaskVipBonusFlag.FirstFalse(activity, upper, lower);
				// Only a VIP fund advances; a non-VIP fund stays on its current group.
				if (index > upper)
				{
					activity.ProgValue++;
				}
			}
		}

		protected void TryBonusTaskGroup(Role role, ActivityFund activity, BonusInfos infos, ActivityTaskConfigCategory category, int group)
		{
			int lower = category.GetLower(group);
			int upper = category.GetUpper(group);

			if (activity.IsVip)
			{
				int index = Activity.TaskVipBonusFlag.FirstFalse(activity, upper, lower);
				if (index <= upper)
				{
					// The loop stops at the first unfinished task and skips tasks already
					// VIP-claimed. If the basic part was already taken, only the VIP part is
					// added; otherwise the full bonus is added. With HasBasicBonus, the basic flag
					// is then set too, so the basic part cannot be claimed later.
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
				// The non-VIP path pays the basic part of each finished task in order, up to the
				// first unfinished one.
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
