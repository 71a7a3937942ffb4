/*
 * Holds an activity's task rows and, after loading, groups them by Group in the order the id table
 * enumerates them. HasGroup and GetBounds call Initialize before reading the index. GetGroupTasks
 * and GetTasks return the live collections without initializing, so callers need the category
 * initialized first, and any change they make lands in the category itself. GetLower and GetUpper
 * go through GetBounds.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// An activity's task table, which the activity row names; its tasks are also grouped by their
	/// Group column, in table order.
	/// </summary>
	public class ActivityTaskConfigCategory : ACategory<ActivityTaskConfig>
	{
		protected Dictionary<int, List<ActivityTaskConfig>> m_GroupTasks;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			// Built fresh on each initialization; until then it is null, which is why HasGroup and
			// GetBounds initialize first.
			m_GroupTasks = new Dictionary<int, List<ActivityTaskConfig>>();
			foreach (ActivityTaskConfig config in dict.Values)
			{
				if (!m_GroupTasks.TryGetValue(config.Group, out List<ActivityTaskConfig> tasks))
				{
					tasks = new List<ActivityTaskConfig>();
					m_GroupTasks.Add(config.Group, tasks);
				}

				tasks.Add(config);
			}
		}

		public Dictionary<int, List<ActivityTaskConfig>> GetGroupTasks()
		{
			return m_GroupTasks;
		}

		public bool HasGroup(int group)
		{
			Initialize();
			return m_GroupTasks.ContainsKey(group);
		}

		/// <summary>
		/// 一组任务的最小和最大 Id（一组的任务 Id 连续；没有该组时为 (0, -1)）
		/// </summary>
		public (int, int) GetBounds(int group)
		{
			Initialize();
			// With the empty range (0, -1), a loop from lower to upper runs no times.
			if (!m_GroupTasks.TryGetValue(group, out List<ActivityTaskConfig> tasks) || tasks.Count == 0)
			{
				return (0, -1);
			}

			// Example: ids 301, 303 and 302 in a group give (301, 303).
			int lower = int.MaxValue;
			int upper = int.MinValue;
			foreach (ActivityTaskConfig task in tasks)
			{
				if (task.Id < lower)
				{
					lower = task.Id;
				}
				if (task.Id > upper)
				{
					upper = task.Id;
				}
			}
			return (lower, upper);
		}

		/// <summary>
		/// Each call recomputes the bounds by scanning the group.
		/// </summary>
		public int GetLower(int group)
		{
			return GetBounds(group).Item1;
		}

		public int GetUpper(int group)
		{
			return GetBounds(group).Item2;
		}

		/// <summary>
		/// 全部任务（按 Id）
		/// </summary>
		public Dictionary<int, ActivityTaskConfig> GetTasks()
		{
			return dict;
		}
	}

	/// <summary>
	/// One activity task: progress on task TaskId with TaskArg must reach Cond.
	/// </summary>
	public class ActivityTaskConfig : IConfig
	{
		protected int m_No;
		protected int m_Group;
		protected int m_Reset;
		protected int m_Cond;
		protected int m_TaskId;
		protected int m_TaskArg;

		/// <summary>
		/// Each getter runs Initialize, so the first read of any column loads all six.
		/// </summary>
		public int No { get { Initialize(); return m_No; } protected set => m_No = value; }
		public int Group { get { Initialize(); return m_Group; } protected set => m_Group = value; }
		public int Reset { get { Initialize(); return m_Reset; } protected set => m_Reset = value; }
		public int Cond { get { Initialize(); return m_Cond; } protected set => m_Cond = value; }
		public int TaskId { get { Initialize(); return m_TaskId; } protected set => m_TaskId = value; }
		public int TaskArg { get { Initialize(); return m_TaskArg; } protected set => m_TaskArg = value; }

		public override bool Initialize()
		{
			// Reads the columns only on the first call; later calls return false and keep the
			// cached values.
			if (m_Initialized) return false;
			No = QueryInt("No");
			Group = QueryInt("Group");
			Reset = QueryInt("Reset");
			Cond = QueryInt("Cond");
			TaskId = QueryInt("TaskId");
			TaskArg = QueryInt("TaskArg");
			return base.Initialize();
		}
	}
}
