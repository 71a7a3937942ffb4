using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The god fall matching weights of players on a streak: per streak length (Streak) the
	/// weights of matching in the lower and the upper division, for a win streak (WinWeight) and
	/// a lose streak (LoseWeight), each [lower, upper]; a streak past the last row uses the
	/// longest row; an empty table gives even weights (guessed). Column names guessed.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class GodFallStreakConfigCategory : ACategory<GodFallStreakConfig>
	{
		public static GodFallStreakConfigCategory Instance;

		public int[] GetWinWeight(int streak)
		{
			return GetConfig(streak)?.WinWeight ?? new[] { 1, 1 };
		}

		public int[] GetLoseWeight(int streak)
		{
			return GetConfig(streak)?.LoseWeight ?? new[] { 1, 1 };
		}

		/// <summary>
		/// The row of the longest Streak not above streak (the shortest row when all are above).
		/// </summary>
		private GodFallStreakConfig GetConfig(int streak)
		{
			Initialize();
			GodFallStreakConfig result = null;
			GodFallStreakConfig lowest = null;
			foreach (GodFallStreakConfig config in dict.Values)
			{
				if (lowest == null || config.Streak < lowest.Streak)
					lowest = config;
				if (config.Streak <= streak && (result == null || config.Streak > result.Streak))
					result = config;
			}
			return result ?? lowest;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class GodFallStreakConfig : IConfig
	{
		protected int m_Streak;
		protected int[] m_WinWeight;
		protected int[] m_LoseWeight;

		public int Streak { get { Initialize(); return m_Streak; } protected set { m_Streak = value; } }
		public int[] WinWeight { get { Initialize(); return m_WinWeight; } protected set { m_WinWeight = value; } }
		public int[] LoseWeight { get { Initialize(); return m_LoseWeight; } protected set { m_LoseWeight = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Streak = QueryInt("Streak");
			WinWeight = QueryIntArrayS("WinWeight");
			LoseWeight = QueryIntArrayS("LoseWeight");
			return base.Initialize();
		}
	}
}
