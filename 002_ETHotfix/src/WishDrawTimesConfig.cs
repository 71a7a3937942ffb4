using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The rewards of a wish draw theme (ThemeId) for reaching a draw count (Times), with
	/// their items (BonusIdn/BonusNumn).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class WishDrawTimesConfigCategory : ACategory<WishDrawTimesConfig>
	{
		public static WishDrawTimesConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The theme has a reward for the draw count.
		/// </summary>
		public bool Exists(int themeId, int times)
		{
			foreach (WishDrawTimesConfig config in dict.Values)
			{
				if (config.ThemeId == themeId && config.Times == times)
				{
					return true;
				}
			}
			return false;
		}
	}

	public class WishDrawTimesConfig : IConfig
	{
		protected int m_ThemeId;
		protected int m_Times;

		// 所属主题（列名为推测）
		public int ThemeId { get { Initialize(); return m_ThemeId; } protected set { m_ThemeId = value; } }
		// 抽取次数（列名为推测）
		public int Times { get { Initialize(); return m_Times; } protected set { m_Times = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ThemeId = QueryInt("ThemeId");
			Times = QueryInt("Times");
			return base.Initialize();
		}
	}
}
