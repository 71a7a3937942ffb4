using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the theme task tables.
	/// </summary>
	public class ThemeTaskConfigCategory : ACategory<ThemeTaskConfig>
	{
		/// <summary>
		/// 各组（Group）的任务
		/// </summary>
		private readonly Dictionary<int, List<ThemeTaskConfig>> m_Groups = new Dictionary<int, List<ThemeTaskConfig>>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Groups.Clear();
			foreach (ThemeTaskConfig config in dict.Values)
			{
				if (!m_Groups.TryGetValue(config.Group, out var tasks))
				{
					tasks = new List<ThemeTaskConfig>();
					m_Groups.Add(config.Group, tasks);
				}
				tasks.Add(config);
			}
		}

		/// <summary>
		/// 全部任务（按 Id）
		/// </summary>
		public Dictionary<int, ThemeTaskConfig> GetTasks()
		{
			return dict;
		}

		/// <summary>
		/// 一组的任务，没有该组时为 null
		/// </summary>
		public List<ThemeTaskConfig> GetTasks(int group)
		{
			Initialize();
			return m_Groups.TryGetValue(group, out var tasks) ? tasks : null;
		}
	}

	/// <summary>
	/// The base of the theme task rows; a row class overrides the columns its table holds.
	/// </summary>
	public class ThemeTaskConfig : IConfig
	{
		public virtual int No { get; protected set; }
		public virtual int Group { get; protected set; }
		public virtual int Reset { get; protected set; }
		public virtual int Cond { get; protected set; }
		public virtual int TaskId { get; protected set; }
		public virtual int TaskArg { get; protected set; }

		/// <summary>
		/// 免费任务：不随“一键领取”和过期补发发放
		/// </summary>
		public virtual bool IsFree { get; protected set; }

		/// <summary>
		/// The pool row of this task's TaskId.
		/// </summary>
		public ThemeTaskPoolConfig Task => ThemeTaskPoolConfigCategory.Instance.Get(TaskId);
	}
}
