/*
 * Indexes the share grow rows by (activity id, open-server day) after loading and looks up one
 * pair, initializing on demand.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config]
	public class ActivityShareGrowConfigCategory : ACategory<ActivityShareGrowConfig>
	{
		/// <summary>
		/// 按活动ID、开服天数
		/// </summary>
		private readonly Dictionary<(int, int), ActivityShareGrowConfig> m_Configs = new Dictionary<(int, int), ActivityShareGrowConfig>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Configs.Clear();
			foreach (ActivityShareGrowConfig config in dict.Values)
			{
				// Two rows with the same activity and day leave only the later one in the index.
				m_Configs[(config.ActivityId, config.Day)] = config;
			}
		}

		/// <summary>
		/// 该活动开服第 day 天的行，没有时为 null
		/// </summary>
		public ActivityShareGrowConfig GetConfig(int activityId, int day)
		{
			Initialize();
			// Example: GetConfig(5, 3) finds the row with ActivityId 5 and Day 3, or returns null.
			return m_Configs.TryGetValue((activityId, day), out var config) ? config : null;
		}

		public static ActivityShareGrowConfigCategory Instance;
		public override string ConfigFile => "Activity/ActivityShareGrowConfig";
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
