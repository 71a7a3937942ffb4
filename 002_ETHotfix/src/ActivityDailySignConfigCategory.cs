/*
 * The daily sign-in table, loaded from its activity config file, with a lookup of a loop's first
 * day that scans every row rather than a loop index.
 */
using ETModel;

namespace ETHotfix
{
	[Config]
	public class ActivityDailySignConfigCategory : ActivityConfigCategory
	{
		/// <summary>
		/// 该轮（Loops）中 No 最小的行，没有该轮时为 null
		/// </summary>
		public ActivityConfig GetFirst(int loops)
		{
			Initialize();
			ActivityConfig first = null;
			// On equal No the row met first is kept.
			foreach (ActivityConfig config in Values)
			{
				if (config.Loops == loops && (first == null || config.No < first.No))
				{
					first = config;
				}
			}
			return first;
		}

		public static ActivityDailySignConfigCategory Instance;
		public override System.Type ConfigType => typeof(ActivityDailySignConfig);
		public override string ConfigFile => "Activity/ActivityDailySignConfig";
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
