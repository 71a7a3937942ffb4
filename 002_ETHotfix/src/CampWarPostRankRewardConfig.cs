/*
 * Declares the camp war post reward table, read from CampWar/CampWarPostRankRewardConfig, as a
 * group-keyed rank bonus category. Each row pairs a Group with a Min to Max rank band. The first
 * read of any of the three getters calls Initialize, which fills all three values and then passes
 * on to RankBonusConfig.Initialize for the rest of the row.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The camp war post rewards: per post (Group) bands of ranks Min to Max with their rewards.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CampWarPostRankRewardConfigCategory : RankGroupBonusConfigCategory
	{
		public static CampWarPostRankRewardConfigCategory Instance;
		public override Type ConfigType => typeof(CampWarPostRankRewardConfig);
		public override string ConfigFile => "CampWar/CampWarPostRankRewardConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CampWarPostRankRewardConfig : RankBonusConfig
	{
		protected int m_Group;
		protected int m_Min;
		protected int m_Max;

		// 职阶；名次范围（列名为推测）
		public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public override int Min { get { Initialize(); return m_Min; } protected set { m_Min = value; } }
		public override int Max { get { Initialize(); return m_Max; } protected set { m_Max = value; } }

		public CampWarPostRankRewardConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// Once a row is initialised, later calls return false without re-reading Group, Min or
			// Max.
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			Min = QueryInt("Min");
			Max = QueryInt("Max");
			return base.Initialize();
		}
	}
}
