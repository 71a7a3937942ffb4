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

		/// <summary>
		/// A boss round runs from Tuesday 00:00 to the next Monday 00:00, its balance time; the
		/// Monday between is closed (DailyBossInfo.IsOpen). The start of the round of time (now
		/// for a time of 0 or less).
		/// </summary>
		public static long GetBossStartTime(long time = -1)
		{
			if (time <= 0)
				time = DateMgr.Game.Now;
			return DateMgr.Game.GetWeekStartTime(time - DateMgr.DayS) + DateMgr.DayS;
		}

		/// <summary>
		/// The balance time of the round that started at startTime: six days on.
		/// </summary>
		public static long ToBalanceTime(long startTime)
		{
			return startTime + 6L * DateMgr.DayS;
		}

		/// <summary>
		/// The start of the round whose balance time is balanceTime (ToBalanceTime the other way).
		/// </summary>
		public static long ToStartTime(long balanceTime)
		{
			return balanceTime - 6L * DateMgr.DayS;
		}

		/// <summary>
		/// The index in CommonConfig.DailyBossList of the boss of the round of time (now for a time
		/// of 0 or less): one boss a round, in turn, counted in weeks since 1970.
		/// </summary>
		public static int GetBossIndex(long time = 0)
		{
			int length = CommonConfig.DailyBossList.Length;
			if (length == 0)
				return 0;
			int week = DateMgr.Game.GetLocalWeek(GetBossStartTime(time));
			return (week % length + length) % length;
		}

		/// <summary>
		/// The boss at an index of CommonConfig.DailyBossList; the current round's boss for an index
		/// below 0, 0 for none.
		/// </summary>
		public static int GetDailyBossId(int index = -1)
		{
			int[] list = CommonConfig.DailyBossList;
			if (index < 0)
				index = GetBossIndex();
			return index < list.Length ? list[index] : 0;
		}

		/// <summary>
		/// The boss of the round at time (a round's start time, as the balance push hands it back).
		/// </summary>
		public static int GetDailyBossId(long time)
		{
			return GetDailyBossId(GetBossIndex(time));
		}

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
