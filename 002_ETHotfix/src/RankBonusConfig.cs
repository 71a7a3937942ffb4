using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the rank reward tables.
	/// </summary>
	public class RankBonusConfigCategory : ACategory<RankBonusConfig>
	{
		/// <summary>
		/// The band holding the rank, or null.
		/// </summary>
		public RankBonusConfig GetRankBonus(int rank)
		{
			foreach (RankBonusConfig config in dict.Values)
			{
				if (config.Min <= rank && rank <= config.Max)
				{
					return config;
				}
			}

			return null;
		}

		/// <summary>
		/// The band holding the rank; a table without a Group column ignores the group.
		/// </summary>
		public virtual RankBonusConfig GetRankBonus(int group, int rank)
		{
			return GetRankBonus(rank);
		}
	}

	/// <summary>
	/// The base of the rank reward tables whose rows carry a Group column.
	/// </summary>
	public class RankGroupBonusConfigCategory : RankBonusConfigCategory
	{
		/// <summary>
		/// The band of the group that holds the rank, or null.
		/// </summary>
		public override RankBonusConfig GetRankBonus(int group, int rank)
		{
			foreach (RankBonusConfig config in dict.Values)
			{
				if (config.Group == group && config.Min <= rank && rank <= config.Max)
				{
					return config;
				}
			}

			return null;
		}
	}

	/// <summary>
	/// One rank band, Min to Max, of a rank reward table; a row class overrides the columns its
	/// table holds.
	/// </summary>
	public class RankBonusConfig : IConfig
	{
		public virtual int Group { get; protected set; }
		public virtual int Min { get; protected set; }
		public virtual int Max { get; protected set; }

		public List<BonusInfo> GetBonusList()
		{
			return GetBonusInfos();
		}
	}
}
