using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The rally match chapters by round (Loops) and number (No): their star (0 for a chapter
	/// that is challenged for diamonds and jumps the fight) and the enemies' attribute percent.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class RallyMatchChapterConfigCategory : ThemeConfigCategory
	{
		public static RallyMatchChapterConfigCategory Instance;
		public override System.Type ConfigType => typeof(RallyMatchChapterConfig);

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class RallyMatchChapterConfig : ThemeConfig
	{
		protected int m_No;
		protected int m_Loops;
		protected int m_Star;
		protected Fix64 m_Attr;

		// 序号；轮次；星级；敌人属性百分比（列名为推测）
		public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
		public override int Loops { get { Initialize(); return m_Loops; } protected set { m_Loops = value; } }
		public int Star { get { Initialize(); return m_Star; } protected set { m_Star = value; } }
		public Fix64 Attr { get { Initialize(); return m_Attr; } protected set { m_Attr = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			No = QueryInt("No");
			Loops = QueryInt("Loops");
			Star = QueryInt("Star");
			Attr = QueryFix64("Attr");
			return base.Initialize();
		}
	}
}
