using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The settings of the worldplay part, columns of the one row of the settings table.
	/// </summary>
	public partial class CommonConfig
	{
		// 跨服段位赛膜拜奖励：道具、数量 (the column guessed as CastlePeakWorshipReward's)
		public static int[] ZoneDanWorshipReward => Row.QueryIntArrayS(nameof (ZoneDanWorshipReward));
	}
}
