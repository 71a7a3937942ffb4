using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the play task tables (a play's own tasks, as GloryJourneyTaskConfig): each row is
	/// one level of a task (TaskId, Level), tasks gathered by Group. The tables are found by name.
	/// </summary>
	public abstract class PlayTaskConfigCategory : ACategory<PlayTaskConfig>
	{
		private static readonly Dictionary<string, PlayTaskConfigCategory> s_Categories = new Dictionary<string, PlayTaskConfigCategory>();

		private readonly Dictionary<long, PlayTaskConfig> m_Tasks = new Dictionary<long, PlayTaskConfig>();
		private readonly Dictionary<int, List<int>> m_GroupTaskIds = new Dictionary<int, List<int>>();

		/// <summary>
		/// The table of that name (its ConfigFile), null for none.
		/// </summary>
		public static PlayTaskConfigCategory GetCategory(string name)
		{
			return s_Categories.TryGetValue(name, out PlayTaskConfigCategory category) ? category : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			m_Tasks.Clear();
			m_GroupTaskIds.Clear();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				PlayTaskConfig config = dict[id];
				m_Tasks[((long)config.TaskId << 32) | (uint)config.Level] = config;
				if (!m_GroupTaskIds.TryGetValue(config.Group, out List<int> ids))
				{
					m_GroupTaskIds[config.Group] = ids = new List<int>();
				}
				if (!ids.Contains(config.TaskId))
				{
					ids.Add(config.TaskId);
				}
			}
			s_Categories[ConfigFile] = this;
		}

		/// <summary>
		/// The task's row at that level, null for none.
		/// </summary>
		public PlayTaskConfig GetTask(int taskId, int level)
		{
			return m_Tasks.TryGetValue(((long)taskId << 32) | (uint)level, out PlayTaskConfig config) ? config : null;
		}

		/// <summary>
		/// The tasks of a group, in row order (empty for none).
		/// </summary>
		public List<int> GetTaskIds(int group)
		{
			return m_GroupTaskIds.TryGetValue(group, out List<int> ids) ? ids : new List<int>();
		}
	}
}
