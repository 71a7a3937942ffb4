/*
 * Category for ZoneDanRankBonusConfig rows. EndInit finishes base loading first and only then
 * publishes this object as the static Instance.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ZoneDanRankBonusConfigCategory : RankBonusConfigCategory
	{
		public static ZoneDanRankBonusConfigCategory Instance;
		public override Type ConfigType => typeof (ZoneDanRankBonusConfig);
		public override string ConfigFile => @"ZoneDanRankBonusConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
