using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 荣耀征途任务: a task counts the journey's record of its own id (GloryJourneyInfo.AddRecord;
	/// the daily ones are cleared each day) against the NeedValue of its current level.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class GloryJourneyTaskConfigCategory : PlayTaskConfigCategory
	{
		public static GloryJourneyTaskConfigCategory Instance;

		public override string ConfigFile => "GloryJourneyTaskConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// Whether the task's level is reached and can be received.
		/// </summary>
		public bool CanTaskReceive(Player player, int taskId, int level)
		{
			PlayTaskConfig config = GetTask(taskId, level);
			return config != null && player.GloryJourneyInfo.GetRecord(taskId) >= config.NeedValue;
		}

		/// <summary>
		/// The daily tasks (group 0) whose current level can be received, at that level.
		/// </summary>
		public List<PlayTaskConfig> GetAllEnableTasks(Player player)
		{
			var tasks = new List<PlayTaskConfig>();
			foreach (int taskId in GetTaskIds((int)PlayTaskType.DailyTask))
			{
				int level = player.GloryJourneyInfo.GetTaskLevel(taskId);
				if (CanTaskReceive(player, taskId, level))
				{
					tasks.Add(GetTask(taskId, level));
				}
			}
			return tasks;
		}
	}
}
