using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The legion boss by difficulty (the row's Id): the boss unit, its level and its total HP.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionBossConfigCategory : ACategory<LegionBossConfig>
	{
		public static LegionBossConfigCategory Instance;

		public LegionBossConfig GetConfig(int difficulty)
		{
			return Get(difficulty);
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LegionBossConfig : IConfig
	{
		protected int m_BossId;
		protected int m_Level;
		protected long m_Hp;

		public int BossId { get { Initialize(); return m_BossId; } protected set { m_BossId = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public long Hp { get { Initialize(); return m_Hp; } protected set { m_Hp = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			BossId = QueryInt("BossId");
			Level = QueryInt("Level");
			Hp = QueryLong("Hp");
			return base.Initialize();
		}
	}
}
