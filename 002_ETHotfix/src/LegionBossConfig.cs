using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The legion boss by difficulty (the row's Id): the boss unit, its level and its total HP, and what
	/// a member's fight gives: item and count pairs, and one of the diamond amounts (the last two
	/// columns' names are guessed).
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
		protected int[] m_PlayerReward;
		protected int[] m_RandomDiamond;

		public int BossId { get { Initialize(); return m_BossId; } protected set { m_BossId = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public long Hp { get { Initialize(); return m_Hp; } protected set { m_Hp = value; } }
		public int[] PlayerReward { get { Initialize(); return m_PlayerReward; } protected set { m_PlayerReward = value; } }
		public int[] RandomDiamond { get { Initialize(); return m_RandomDiamond; } protected set { m_RandomDiamond = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			BossId = QueryInt("BossId");
			Level = QueryInt("Level");
			Hp = QueryLong("Hp");
			PlayerReward = QueryIntArrayS("PlayerReward");
			RandomDiamond = QueryIntArrayS("RandomDiamond");
			return base.Initialize();
		}
	}
}
