using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The god region season rewards by rank (the row's Id) as bonus columns.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class GodRegionSeasonRewardConfigCategory : ACategory<GodRegionSeasonRewardConfig>
	{
		public static GodRegionSeasonRewardConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class GodRegionSeasonRewardConfig : IConfig
	{
		public List<BonusInfo> GetBonusList()
		{
			return GetBonusInfos();
		}
	}
}
