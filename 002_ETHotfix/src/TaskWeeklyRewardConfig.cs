using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The weekly activity milestones; their rows read as the daily ones do.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class TaskWeeklyRewardConfigCategory : ACategory<TaskWeeklyRewardConfig>
	{
		public static TaskWeeklyRewardConfigCategory Instance;

		/// <summary>
		/// Whether a row has an append bonus for the condition at exactly that value.
		/// </summary>
		public bool CheckConditonAndValue(int condition, int value)
		{
			foreach (TaskWeeklyRewardConfig config in Values)
			{
				if (config.HasAppendCondition(condition, value))
					return true;
			}
			return false;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class TaskWeeklyRewardConfig : TaskDailyRewardConfig
	{
	}
}
