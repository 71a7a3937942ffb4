using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The castle peak ranks (段位) of each region: a row per Region and the Score (stars) from which
	/// its Rank is held (the columns guessed from GetRankByScore's callers).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CastlePeakDataConfigCategory : ACategory<CastlePeakDataConfig>
	{
		public static CastlePeakDataConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The rank held in the region with the score: that of the region's row with the highest
		/// Score not above it; 0 when none.
		/// </summary>
		public int GetRankByScore(long region, int score)
		{
			CastlePeakDataConfig result = null;
			foreach (CastlePeakDataConfig config in Values)
			{
				if (config.Region == region && config.Score <= score && (result == null || config.Score > result.Score))
				{
					result = config;
				}
			}
			return result?.Rank ?? 0;
		}
	}

	public class CastlePeakDataConfig : IConfig
	{
		protected int m_Region;
		protected int m_Score;
		protected int m_Rank;

		public int Region { get { Initialize(); return m_Region; } protected set { m_Region = value; } }
		public int Score { get { Initialize(); return m_Score; } protected set { m_Score = value; } }
		public int Rank { get { Initialize(); return m_Rank; } protected set { m_Rank = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Region = QueryInt("Region");
			Score = QueryInt("Score");
			Rank = QueryInt("Rank");
			return base.Initialize();
		}
	}
}
