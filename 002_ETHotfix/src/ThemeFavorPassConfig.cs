/*
 * Holds one row of a theme table with loop, number, condition and effect columns and four bonus
 * id/count pairs. Each public getter first calls Initialize, which reads every column in one pass
 * on the first call and then hands over to ThemeConfig.Initialize. Calls after that return false
 * at once.
 */
namespace ETHotfix
{
	public class ThemeFavorPassConfig : ThemeConfig
	{
		protected int m_Loops;
		protected int m_No;
		protected int m_Cond;
		protected bool m_Effect;
		protected int m_BonusId1;
		protected int m_BonusNum1;
		protected int m_BonusId2;
		protected int m_BonusNum2;
		protected int m_BonusId3;
		protected int m_BonusNum3;
		protected int m_BonusId4;
		protected int m_BonusNum4;

		/// <summary>
		/// These override ThemeConfig members. Each getter forces loading, so callers never have to
		/// call Initialize before reading a value.
		/// </summary>
		public override int Loops { get { Initialize(); return m_Loops; } protected set { m_Loops = value; } }
		public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
		public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
		public override bool Effect { get { Initialize(); return m_Effect; } protected set { m_Effect = value; } }
		public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
		public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }
		public int BonusId2 { get { Initialize(); return m_BonusId2; } protected set { m_BonusId2 = value; } }
		public int BonusNum2 { get { Initialize(); return m_BonusNum2; } protected set { m_BonusNum2 = value; } }
		public int BonusId3 { get { Initialize(); return m_BonusId3; } protected set { m_BonusId3 = value; } }
		public int BonusNum3 { get { Initialize(); return m_BonusNum3; } protected set { m_BonusNum3 = value; } }
		public int BonusId4 { get { Initialize(); return m_BonusId4; } protected set { m_BonusId4 = value; } }
		public int BonusNum4 { get { Initialize(); return m_BonusNum4; } protected set { m_BonusNum4 = value; } }

		public ThemeFavorPassConfig()
		{
			// The constructor sets the inherited m_HasBonus flag before any column is read, so it
			// is already true whenever Initialize runs.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized) return false;
			// Values are assigned through the protected setters, which do not call Initialize, so
			// filling a field does not re-enter this method.
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Cond = QueryInt("Cond");
			Effect = QueryBoolean("Effect");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			BonusId4 = QueryInt("BonusId4");
			BonusNum4 = QueryInt("BonusNum4");
			// On a first call the result is whatever the base returns. This override only adds the
			// column reads in front of it.
			return base.Initialize();
		}
	}
}
