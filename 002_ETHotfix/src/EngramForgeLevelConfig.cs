using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The engram forge by level (the row's Id): the draws (Exp) the level takes, the draw weights
	/// by quality, and the red chance with its guarantee after BottomLine draws.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EngramForgeLevelConfigCategory : ACategory<EngramForgeLevelConfig>
	{
		public static EngramForgeLevelConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class EngramForgeLevelConfig : IConfig
	{
		protected int m_Exp;
		protected int[] m_Probability;
		protected float m_Red;
		protected int m_BottomLine;
		protected Fix64[] m_BaseAttr;

		public int Exp { get { Initialize(); return m_Exp; } protected set { m_Exp = value; } }
		public int[] Probability { get { Initialize(); return m_Probability; } protected set { m_Probability = value; } }
		public float Red { get { Initialize(); return m_Red; } protected set { m_Red = value; } }
		public int BottomLine { get { Initialize(); return m_BottomLine; } protected set { m_BottomLine = value; } }
		// 等级给英雄的生命、攻击、防御百分比加成
		public Fix64[] BaseAttr { get { Initialize(); return m_BaseAttr; } protected set { m_BaseAttr = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Exp = QueryInt("Exp");
			Probability = QueryIntArrayS("Probability");
			Red = QueryFloat("Red");
			BottomLine = QueryInt("BottomLine");
			BaseAttr = QueryFix64ArrayS("BaseAttr");
			return base.Initialize();
		}
	}
}
