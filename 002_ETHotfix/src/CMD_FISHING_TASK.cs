/*
 * Handles message 9060 by claiming the requested fishing task's bonus, then claiming further
 * completed tasks across all task groups. The pool config for each task's Type decides whether the
 * claim is stored as a daily record or in the role's fishing info.
 */
using ETModel;
using Model.Static.Configs;

namespace ETHotfix
{
	public class CMD_FISHING_TASK : RoleCommand
	{
		public override ushort GetMsgID() => 9060;
		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			int id = args.QueryInt("id");
			var config = TaskFishConfigCategory.Instance.Get(id) as TaskFishConfig;
			var config2 = TaskPoolConfigCategory.Instance.Get(config.Type);
			if (TaskFishConfig.CheckTaskBonused(role, config)) return ResponseUtil.CommonError("Activity_Bonused");
			int prog = role.GetTaskProg(config.Type, config.TaskArg);
			// The task counts as done when the role's progress for its Type and TaskArg reaches
			// Cond; Cond 5 with progress 4 fails.
			if (config.Cond > prog) return ResponseUtil.CommonError("Task_NotFinish");
			if (config2.IsDaily) role.SetDailyRecord(RecordType.FishingTaskBonus, config.Id, 1);
			else role.FishingInfo.SetTaskBonused(id);
			role.GiveBonus(config.GetBonusInfos(), "钓鱼任务");
			foreach (int groupId in TaskFishConfigCategory.Instance.Tasks)
			{
				var group = TaskFishConfigCategory.Instance.GetGroup(groupId);
				foreach (var config3 in group.Configs)
				{
					var config4 = config3 as TaskFishConfig;
					var config5 = TaskPoolConfigCategory.Instance.Get(config4.Type);
					if (TaskFishConfig.CheckTaskBonused(role, config4)) continue;
					// Within a group, claimed tasks are passed over, but the first unfinished task
					// ends that group's sweep, so later tasks in it wait even if complete.
					if (!TaskFishConfig.CheckTaskCompleted(role, config4)) break;
					if (config5.IsDaily) role.SetDailyRecord(RecordType.FishingTaskBonus, config3.Id, 1);
					else role.FishingInfo.SetTaskBonused(config3.Id);
					role.GiveBonus(config4.GetBonusInfos(), "钓鱼任务");
				}
			}
			return ResponseUtil.Success;
		}
	}
}
