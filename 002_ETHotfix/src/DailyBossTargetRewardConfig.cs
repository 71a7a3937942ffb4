using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The whole-server reward tiers of a daily boss (DailyBoss) and target (Target): tier i's
	/// rewards are the id/amount pairs of column Bonus{i+1} (column names guessed).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class DailyBossTargetRewardConfigCategory : ACategory<DailyBossTargetRewardConfig>
	{
		public static DailyBossTargetRewardConfigCategory Instance;

		protected Dictionary<(int, int), DailyBossTargetRewardConfig> m_Configs = new Dictionary<(int, int), DailyBossTargetRewardConfig>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Configs = new Dictionary<(int, int), DailyBossTargetRewardConfig>();
			foreach (DailyBossTargetRewardConfig config in dict.Values)
			{
				m_Configs[(config.DailyBoss, config.Target)] = config;
			}
		}

		/// <summary>
		/// The row of the boss and target, null when there is none.
		/// </summary>
		public DailyBossTargetRewardConfig GetConfig(int dailyBoss, int target)
		{
			Initialize();
			return m_Configs.TryGetValue((dailyBoss, target), out var config) ? config : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class DailyBossTargetRewardConfig : IConfig
	{
		protected int m_DailyBoss;
		protected int m_Target;

		public int DailyBoss { get { Initialize(); return m_DailyBoss; } protected set { m_DailyBoss = value; } }
		public int Target { get { Initialize(); return m_Target; } protected set { m_Target = value; } }

		/// <summary>
		/// The rewards of tier index (0-based), null for a tier the row doesn't hold.
		/// </summary>
		public List<BonusInfo> GetBonus(int index)
		{
			Initialize();
			string key = $"Bonus{index + 1}";
			if (!m_Data.ContainsKey(key))
				return null;
			return BonusInfos.ToBonusList(QueryIntArrayS(key));
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			DailyBoss = QueryInt("DailyBoss");
			Target = QueryInt("Target");
			return base.Initialize();
		}
	}
}
