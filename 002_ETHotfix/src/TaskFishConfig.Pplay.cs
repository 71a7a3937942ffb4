using ETHotfix;
using ETModel;

namespace Model.Static.Configs
{
	public partial class TaskFishConfig
	{
		/// <summary>
		/// Whether the role took the task's bonus: a daily task's under its daily record, another's in
		/// its fishing info (as CMD_FISHING_TASK marks them).
		/// </summary>
		public static bool CheckTaskBonused(Role role, TaskFishConfig config)
		{
			if (TaskPoolConfigCategory.Instance.Get(config.Type).IsDaily)
			{
				return role.HasDailyRecord(RecordType.FishingTaskBonus, config.Id);
			}
			return role.FishingInfo.IsTaskBonused(config.Id);
		}

		/// <summary>
		/// Whether the role's progress of the task reached its Cond.
		/// </summary>
		public static bool CheckTaskCompleted(Role role, TaskFishConfig config)
		{
			return role.GetTaskProg(config.Type, config.TaskArg) >= config.Cond;
		}
	}
}
