using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute((int)ETModel.ConfigType.Config)]
	public class TaskPoolConfigCategory: ACategory<TaskPoolConfig>
	{
		/// <summary>
		/// Null until EndInit. Rows are keyed by task type.
		/// </summary>
		public static TaskPoolConfigCategory Instance;
		public override System.Type ConfigType => typeof(TaskPoolConfig);
		public override string ConfigFile => "TaskPoolConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// On a review server, a task whose row is marked ReviewHide is not shown.
		/// </summary>
		public bool HideInReview(Player player, int taskType)
		{
			return player.IsInReviewHide && (Get(taskType)?.ReviewHide ?? false);
		}

		/// <summary>
		/// The daily tasks, by task type.
		/// </summary>
		public Dictionary<int, TaskPoolConfig> GetDailyTasks()
		{
			var tasks = new Dictionary<int, TaskPoolConfig>();
			foreach (TaskPoolConfig config in dict.Values)
			{
				if (config.IsDaily)
				{
					tasks.Add(config.Id, config);
				}
			}
			return tasks;
		}
	}

	/// <summary>
	/// One task pool row.
	/// </summary>
	public class TaskPoolConfig : IConfig
	{
		protected bool m_IsDaily;
		protected bool m_IsWeekly;
		protected bool m_ReviewHide;

		// 每日任务、每周任务
		public bool IsDaily { get { Initialize(); return m_IsDaily; } protected set { m_IsDaily = value; } }
		public bool IsWeekly { get { Initialize(); return m_IsWeekly; } protected set { m_IsWeekly = value; } }
		// 审核服不显示（列名为推测）
		public bool ReviewHide { get { Initialize(); return m_ReviewHide; } protected set { m_ReviewHide = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			IsDaily = QueryBoolean("IsDaily");
			IsWeekly = QueryBoolean("IsWeekly");
			ReviewHide = QueryBoolean("ReviewHide");
			return base.Initialize();
		}
	}
}
