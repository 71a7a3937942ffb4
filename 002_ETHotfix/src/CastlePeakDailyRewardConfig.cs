using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The castle peak daily rewards: a row per Region and the Score (stars) from which it pays, as
	/// bonus columns (the columns guessed as CastlePeakTaskRewardConfig's).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CastlePeakDailyRewardConfigCategory : ACategory<CastlePeakDailyRewardConfig>
	{
		public static CastlePeakDailyRewardConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The reward of the region for the score: of the region's rows, the one with the highest
		/// Score not above it; null when none.
		/// </summary>
		public CastlePeakDailyRewardConfig GetConfig(long region, int score)
		{
			CastlePeakDailyRewardConfig result = null;
			foreach (CastlePeakDailyRewardConfig config in Values)
			{
				if (config.Region == region && config.Score <= score && (result == null || config.Score > result.Score))
				{
					result = config;
				}
			}
			return result;
		}
	}

	public class CastlePeakDailyRewardConfig : IConfig
	{
		protected int m_Region;
		protected int m_Score;

		public int Region { get { Initialize(); return m_Region; } protected set { m_Region = value; } }
		public int Score { get { Initialize(); return m_Score; } protected set { m_Score = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Region = QueryInt("Region");
			Score = QueryInt("Score");
			return base.Initialize();
		}

		public List<BonusInfo> GetBonusList()
		{
			return GetBonusInfos();
		}
	}
}
