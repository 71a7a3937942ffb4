using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 魔物通缉 (the daily boss) steps: one chain, step 1, 2, ... in table order, each with its hp,
	/// attack ups and reward. The table is taken to hold one group (its first row's).
	/// </summary>
	[Config(-1073741568)]
	public class DailyBossConfigCategory : ADailyBossConfigCategory
	{
		public static DailyBossConfigCategory Instance;

		public override System.Type ConfigType { get { return typeof(DailyBossConfig); } }
		public override string ConfigFile { get { return "DailyBoss/DailyBossConfig"; } }

		private int ChainGroup
		{
			get
			{
				foreach (ADailyBossConfig config in dict.Values)
					return config.Group;
				return 0;
			}
		}

		/// <summary>
		/// Null outside steps 1 to GetMaxStep.
		/// </summary>
		public ADailyBossConfig GetConfig(int step)
		{
			return GetConfig(ChainGroup, step);
		}

		public int GetMaxStep()
		{
			return GetMaxStep(ChainGroup);
		}

		/// <summary>
		/// The hp of all the steps together: the most damage one fight can do.
		/// </summary>
		public long GetTotalHp()
		{
			long total = 0;
			for (int step = 1, max = GetMaxStep(); step <= max; step++)
			{
				total += GetConfig(step).Hp;
			}
			return total;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class DailyBossConfig : ADailyBossConfig
	{
		protected int m_Group;
		protected int m_Hp;
		protected int[] m_Reward;
		protected Fix64 m_AtkUp;
		protected Fix64 m_AtkSpeedUp;

		// 列同 ThemeBossConfig：组别、血量、奖励（道具与数量成对）、攻击与攻速提升
		public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public override int Hp { get { Initialize(); return m_Hp; } protected set { m_Hp = value; } }
		public override int[] Reward { get { Initialize(); return m_Reward; } protected set { m_Reward = value; } }
		public override Fix64 AtkUp { get { Initialize(); return m_AtkUp; } protected set { m_AtkUp = value; } }
		public override Fix64 AtkSpeedUp { get { Initialize(); return m_AtkSpeedUp; } protected set { m_AtkSpeedUp = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			Hp = QueryInt("Hp");
			Reward = QueryIntArrayS("Reward");
			AtkUp = QueryFix64("AtkUp");
			AtkSpeedUp = QueryFix64("AtkSpeedUp");
			return base.Initialize();
		}
	}
}
