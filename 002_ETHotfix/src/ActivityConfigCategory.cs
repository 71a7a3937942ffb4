/*
 * Indexes the activity rows by loop and then by No once the table initializes, and answers
 * per-activity lookups in the loop the activity reports through GetLoopsType. Lookups through
 * GetConfigs call Initialize first, while GetConfig by id reads the id table directly.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public partial class ActivityConfigCategory
	{
		/// <summary>
		/// 各轮（Loops）的行，轮内按 No
		/// </summary>
		private readonly Dictionary<int, Dictionary<int, ActivityConfig>> m_Loops = new Dictionary<int, Dictionary<int, ActivityConfig>>();

		/// <summary>
		/// 轮数（最大的 Loops 加 1，至少为 1）
		/// </summary>
		public int MaxLoops { get; private set; } = 1;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			// Cleared so a re-initialization does not keep rows from an earlier load.
			m_Loops.Clear();
			MaxLoops = 1;
			foreach (ActivityConfig config in dict.Values)
			{
				if (!m_Loops.TryGetValue(config.Loops, out var configs))
				{
					configs = new Dictionary<int, ActivityConfig>();
					m_Loops.Add(config.Loops, configs);
				}
				// A later row with the same Loops and No overwrites an earlier one.
				configs[config.No] = config;
				// Example: rows with Loops 0 and 2 give MaxLoops 3, while negative Loops leave it
				// at 1.
				if (config.Loops + 1 > MaxLoops)
				{
					MaxLoops = config.Loops + 1;
				}
			}
		}

		/// <summary>
		/// 活动本轮（GetLoopsType）的行（按 No），没有该轮时为 null
		/// </summary>
		public Dictionary<int, ActivityConfig> GetConfigs(Activity activity)
		{
			Initialize();
			return m_Loops.TryGetValue(activity.GetLoopsType(), out var configs) ? configs : null;
		}

		/// <summary>
		/// 按行 Id（不分轮），没有时为 null
		/// </summary>
		public ActivityConfig GetConfig(int id)
		{
			return dict.TryGetValue(id, out var config) ? config : null;
		}

		public ActivityConfig GetConfig(Activity activity, int no)
		{
			var configs = GetConfigs(activity);
			return configs != null && configs.TryGetValue(no, out var config) ? config : null;
		}

		/// <summary>
		/// 本轮中 No 最小的行
		/// </summary>
		public ActivityConfig GetFirst(Activity activity)
		{
			ActivityConfig first = null;
			var configs = GetConfigs(activity);
			if (configs != null)
			{
				foreach (var config in configs.Values)
				{
					if (first == null || config.No < first.No)
					{
						first = config;
					}
				}
			}
			return first;
		}

		/// <summary>
		/// 本轮中最大的 No（没有行时为 0）
		/// </summary>
		public int GetMaxNo(Activity activity)
		{
			int max = 0;
			var configs = GetConfigs(activity);
			if (configs != null)
			{
				// Keys are the No values, so a loop whose No are all zero or negative also yields
				// 0.
				foreach (var no in configs.Keys)
				{
					if (no > max)
					{
						max = no;
					}
				}
			}
			return max;
		}
	}
}
