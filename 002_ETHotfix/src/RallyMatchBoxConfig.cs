using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The rally match star boxes of a theme by round (Loops): the stars of the round that open
	/// each box and its rewards.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class RallyMatchBoxConfigCategory : ThemeConfigCategory
	{
		public static RallyMatchBoxConfigCategory Instance;
		public override System.Type ConfigType => typeof(RallyMatchBoxConfig);

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class RallyMatchBoxConfig : ThemeConfig
	{
		protected int m_No;
		protected int m_Loops;
		protected int m_Star;

		// 序号；轮次；所需星数（列名为推测）
		public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
		public override int Loops { get { Initialize(); return m_Loops; } protected set { m_Loops = value; } }
		public int Star { get { Initialize(); return m_Star; } protected set { m_Star = value; } }

		public RallyMatchBoxConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			No = QueryInt("No");
			Loops = QueryInt("Loops");
			Star = QueryInt("Star");
			return base.Initialize();
		}
	}
}
