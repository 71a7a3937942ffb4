using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The weaknesses of the theme boss by theme and day: the races whose final damage is raised
	/// (AddArray) and by how much (BuffValue, added to 100).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ThemeBossWeakConfigCategory : ACategory<ThemeBossWeakConfig>
	{
		public static ThemeBossWeakConfigCategory Instance;

		protected Dictionary<(int, int), ThemeBossWeakConfig> m_Days;

		public override void EndInit()
		{
			base.EndInit();
			m_Days = new Dictionary<(int, int), ThemeBossWeakConfig>();
			foreach (var config in dict.Values)
			{
				m_Days[(config.Theme, config.Day)] = config;
			}
			Instance = this;
		}

		/// <summary>
		/// The row of a theme's day, or null.
		/// </summary>
		public ThemeBossWeakConfig GetConfig(int themeId, int day)
		{
			return m_Days.TryGetValue((themeId, day), out var config) ? config : null;
		}
	}

	public class ThemeBossWeakConfig : IConfig
	{
		protected int m_Theme;
		protected int m_Day;
		protected int[] m_AddArray;
		protected Fix64 m_BuffValue;

		// 列名 Theme、Day 为推测
		public int Theme { get { Initialize(); return m_Theme; } protected set { m_Theme = value; } }
		public int Day { get { Initialize(); return m_Day; } protected set { m_Day = value; } }
		// 弱点种族
		public int[] AddArray { get { Initialize(); return m_AddArray; } protected set { m_AddArray = value; } }
		public Fix64 BuffValue { get { Initialize(); return m_BuffValue; } protected set { m_BuffValue = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Theme = QueryInt("Theme");
			Day = QueryInt("Day");
			AddArray = QueryIntArrayS("AddArray");
			BuffValue = QueryFix64("BuffValue");
			return base.Initialize();
		}
	}
}
