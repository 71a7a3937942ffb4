/*
 * Declares the camp war faction rank reward table, read from
 * CampWar/CampWarFactionRankRewardConfig. Its rows load lazily: the first read of Min or Max calls
 * Initialize, which fills both bounds before handing over to RankBonusConfig's own setup.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The camp war faction rank rewards: bands of ranks Min to Max with their rewards.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CampWarFactionRankRewardConfigCategory : RankBonusConfigCategory
	{
		public static CampWarFactionRankRewardConfigCategory Instance;
		public override Type ConfigType => typeof(CampWarFactionRankRewardConfig);
		public override string ConfigFile => "CampWar/CampWarFactionRankRewardConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CampWarFactionRankRewardConfig : RankBonusConfig
	{
		protected int m_Min;
		protected int m_Max;

		public override int Min { get { Initialize(); return m_Min; } protected set { m_Min = value; } }
		public override int Max { get { Initialize(); return m_Max; } protected set { m_Max = value; } }

		public CampWarFactionRankRewardConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// A repeat call returns false and leaves the stored bounds as they are, so each row's
			// columns are queried once.
			if (m_Initialized)
				return false;
			Min = QueryInt("Min");
			Max = QueryInt("Max");
			return base.Initialize();
		}
	}
}
