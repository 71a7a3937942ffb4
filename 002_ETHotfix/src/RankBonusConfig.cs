using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the rank reward tables.
	/// </summary>
	public class RankBonusConfigCategory : ACategory<RankBonusConfig>
	{
	}

	/// <summary>
	/// The base of the rank reward tables whose rows carry a Group column.
	/// </summary>
	public class RankGroupBonusConfigCategory : RankBonusConfigCategory
	{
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
	}
}
