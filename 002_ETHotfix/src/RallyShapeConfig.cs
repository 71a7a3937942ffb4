using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The shapes a rally theme's draw may favour: one row per theme (ThemeId) and shape (No). Columns guessed from
	/// ThemeComponentSystem's caller, no file shows them.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class RallyShapeConfigCategory : ACategory<RallyShapeConfig>
	{
		public static RallyShapeConfigCategory Instance;

		/// <summary>
		/// The row of a theme's shape; null when the theme has no such shape.
		/// </summary>
		public RallyShapeConfig GetConfig(int themeId, int no)
		{
			foreach (RallyShapeConfig config in dict.Values)
			{
				if (config.ThemeId == themeId && config.No == no)
				{
					return config;
				}
			}
			return null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class RallyShapeConfig : IConfig
	{
		protected int m_ThemeId;
		protected int m_No;

		// 活动ID（列名为推测）
		public int ThemeId { get { Initialize(); return m_ThemeId; } protected set { m_ThemeId = value; } }
		// 形状编号（列名为推测）
		public int No { get { Initialize(); return m_No; } protected set { m_No = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ThemeId = QueryInt("ThemeId");
			No = QueryInt("No");
			return base.Initialize();
		}
	}
}
