using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One rank bonus row of the mid-autumn stack table. Only its category names it, so it reads no columns of its own.
	/// </summary>
	public class MidAutumnStackRankConfig : RankBonusConfig
	{
	}
}
