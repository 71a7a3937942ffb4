/*
 * Category for ZoneDestinyArenaDailyRankConfig rows from
 * DestinyArena/ZoneDestinyArenaDailyRankConfig. EndInit completes base loading, then sets the
 * static Instance to this object.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ZoneDestinyArenaDailyRankConfigCategory : RankBonusConfigCategory
	{
		public static ZoneDestinyArenaDailyRankConfigCategory Instance;
		public override Type ConfigType => typeof (ZoneDestinyArenaDailyRankConfig);
		public override string ConfigFile => @"DestinyArena/ZoneDestinyArenaDailyRankConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
