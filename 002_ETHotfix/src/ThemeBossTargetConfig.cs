using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The theme boss's damage target (Damage, in millions) by theme (ThemeId) and the server's open
	/// day (Day: the row holds from that day on). Columns guessed from ZTheme_ThemeBoss.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ThemeBossTargetConfigCategory : ACategory<ThemeBossTargetConfig>
	{
		public static ThemeBossTargetConfigCategory Instance;

		public override string ConfigFile => "Theme/ThemeBossTargetConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The theme's row of the latest Day not after openDay, or null.
		/// </summary>
		public ThemeBossTargetConfig GetConfig(int themeId, int openDay)
		{
			ThemeBossTargetConfig found = null;
			foreach (ThemeBossTargetConfig config in dict.Values)
			{
				if (config.ThemeId == themeId && config.Day <= openDay && (found == null || config.Day > found.Day))
				{
					found = config;
				}
			}
			return found;
		}
	}

	public class ThemeBossTargetConfig : IConfig
	{
		protected int m_ThemeId;
		protected int m_Day;
		protected long m_Damage;

		public int ThemeId { get { Initialize(); return m_ThemeId; } protected set { m_ThemeId = value; } }
		public int Day { get { Initialize(); return m_Day; } protected set { m_Day = value; } }
		public long Damage { get { Initialize(); return m_Damage; } protected set { m_Damage = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ThemeId = QueryInt("ThemeId");
			Day = QueryInt("Day");
			Damage = QueryLong("Damage");
			return base.Initialize();
		}
	}
}
