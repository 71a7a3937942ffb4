using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The hero DPS test battles by level (the row's Id): the boss (BossId) at Level, how many of it
	/// (Count), the enemy's max hp and the hp the bosses are fixed at (FixHp).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class HeroBattleTestDpsConfigCategory : ACategory<HeroBattleTestDpsConfig>
	{
		public static HeroBattleTestDpsConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class HeroBattleTestDpsConfig : IConfig
	{
		protected int m_BossId;
		protected int m_Level;
		protected int m_Count;
		protected long m_MaxHp;
		protected int m_FixHp;

		public int BossId { get { Initialize(); return m_BossId; } protected set { m_BossId = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public int Count { get { Initialize(); return m_Count; } protected set { m_Count = value; } }
		public long MaxHp { get { Initialize(); return m_MaxHp; } protected set { m_MaxHp = value; } }
		public int FixHp { get { Initialize(); return m_FixHp; } protected set { m_FixHp = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			BossId = QueryInt("BossId");
			Level = QueryInt("Level");
			Count = QueryInt("Count");
			MaxHp = QueryLong("MaxHp");
			FixHp = QueryInt("FixHp");
			return base.Initialize();
		}
	}
}
