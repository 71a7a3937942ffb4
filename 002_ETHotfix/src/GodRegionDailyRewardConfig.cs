using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The god region daily rewards by rank (the row's Id) as bonus columns.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class GodRegionDailyRewardConfigCategory : ACategory<GodRegionDailyRewardConfig>
	{
		public static GodRegionDailyRewardConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class GodRegionDailyRewardConfig : IConfig
	{
		public List<BonusInfo> GetBonusList()
		{
			return GetBonusInfos();
		}
	}
}
