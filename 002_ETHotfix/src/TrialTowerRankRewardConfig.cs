using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The trial tower storey rewards, one row per tower (Single: the single tower, else the
	/// all-hero tower) and storey: the reward of the whole server when a player first clears the
	/// storey, and the rewards of the first ten who clear it by their place.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class TrialTowerRankRewardConfigCategory : ACategory<TrialTowerRankRewardConfig>
	{
		public static TrialTowerRankRewardConfigCategory Instance;

		protected Dictionary<(bool, int), TrialTowerRankRewardConfig> m_Storeys = new Dictionary<(bool, int), TrialTowerRankRewardConfig>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Storeys = new Dictionary<(bool, int), TrialTowerRankRewardConfig>();
			foreach (TrialTowerRankRewardConfig config in dict.Values)
			{
				m_Storeys[(config.Single, config.Storey)] = config;
			}
		}

		/// <summary>
		/// The row of the tower's storey, null for a storey without rewards.
		/// </summary>
		public TrialTowerRankRewardConfig GetConfig(bool single, int storey)
		{
			Initialize();
			return m_Storeys.TryGetValue((single, storey), out var config) ? config : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class TrialTowerRankRewardConfig : IConfig
	{
		protected bool m_Single;
		protected int m_Storey;

		// 单人塔；层数（列名为推测）
		public bool Single { get { Initialize(); return m_Single; } protected set { m_Single = value; } }
		public int Storey { get { Initialize(); return m_Storey; } protected set { m_Storey = value; } }

		/// <summary>
		/// The whole server's reward (server true) or the reward of the place index among the
		/// first to clear: the id/amount pairs of the ServerBonus or RankBonus{index} column
		/// (column names guessed); null when that column holds none.
		/// </summary>
		public List<BonusInfo> GetRankBonusInfoByKey(bool server, int index)
		{
			Initialize();
			string key = server ? "ServerBonus" : $"RankBonus{index}";
			if (!m_Data.ContainsKey(key))
				return null;
			var list = BonusInfos.ToBonusList(QueryIntArrayS(key));
			return list.Count > 0 ? list : null;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Single = QueryBoolean("Single");
			Storey = QueryInt("Storey");
			return base.Initialize();
		}
	}
}
