/*
 * Runs a first-charge activity. While initialized, it listens for charge events and records, for
 * each tier of CommonConfig.FirstChargeGroup from index 2 on, the role's daily day on which the
 * role's total charged score from GetChargedScore first reached that tier's charge score.
 * DoBonusTaskAll pays the finished, unclaimed tasks of one task group in a single grant.
 */
using ETModel;

namespace ETHotfix
{
	public class Activity_FirstCharge : Activity_Common
	{
		protected override void OnInitialized()
		{
			Game.EventSystem.Register<Role, int>(GameEventId.ON_CHARGED, OnRecordCharged);
		}

		protected override void OnDispose()
		{
			// The cast gives the same delegate type used at registration, so the matching handler
			// is removed.
			Game.EventSystem.UnRegister(GameEventId.ON_CHARGED, (System.Action<Role, int>)OnRecordCharged);
		}

		public override string DoBonusTaskAll(Role role, int group)
		{
			Activity activity = role.GetActivity(ID);
			if (activity == null)
			{
				return Activity.Message.Expired;
			}

			BonusInfos bonus = BonusInfos.Create();

			ActivityTaskConfigCategory category = activity.GetTaskCategory();
			TryBonusTaskGroup(role, activity, bonus, category, group);
			// An empty bonus means no task in the group was both finished and unclaimed.
			if (bonus.IsEmpty)
			{
				return Activity.Message.AllBonused;
			}

			role.GiveBonus(bonus.Export(), Name);
			return null;
		}

		protected void TryBonusTaskGroup(Role role, Activity activity, BonusInfos infos, ActivityTaskConfigCategory category, int group)
		{
			int lower = category.GetLower(group);
			int upper = category.GetUpper(group);

			// FirstFalse returns the first unclaimed index in lower..upper; a value past upper
			// means the whole group is claimed. Claiming goes in order and stops at the first
			// unfinished task, so finished tasks after it stay unclaimed.
			int index = Activity.TaskBonusFlag.FirstFalse(activity, upper, lower);
			if (index <= upper)
			{
				for (int i = index; i <= upper; i++)
				{
					if (!activity.IsTaskFinish(i))
					{
						break;
					}
					ActivityTaskConfig config = category.Get(i);
					infos.Add(config.GetBonusInfos());
					activity.SetTaskBonused(i);

					LogTask(role, activity, i, false);
				}
			}
		}

		private void OnRecordCharged(Role role, int amount)
		{
			ActivityFirstCharge activity = role.GetActivity<ActivityFirstCharge>(ID);
			if (activity == null || !activity.IsOpening(true))
			{
				return;
			}
			long charged = role.Charge.GetChargedScore();
			int[] firstChargeGroup = CommonConfig.FirstChargeGroup;
			// Tiers that already have a day, or whose group entry is not positive, are skipped.
			// The loop stops at the first tier whose score the total has not reached, so later
			// tiers are not recorded on this call.
			for (int i = 2, length = firstChargeGroup.Length; i < length; i++)
			{
				int day = activity.GetChargeDay(i);
				if (day <= 0 && firstChargeGroup[i] > 0)
				{
					ChargeConfig config = ChargeConfigCategory.Instance.Get(CommonConfig.FirstChargeGroup[i]);
					int limit = config.GetChargedScore();
					if (charged < limit)
					{
						break;
					}
					activity.SetChargeDay(i, role.Daily.Day);
				}
			}
		}
	}
}
