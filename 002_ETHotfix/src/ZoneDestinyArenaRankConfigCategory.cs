/*
 * Category for ZoneDestinyArenaRankConfig rows from DestinyArena/ZoneDestinyArenaRankConfig.
 * EndInit finishes base loading, then publishes this object as the static Instance.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ZoneDestinyArenaRankConfigCategory : RankBonusConfigCategory
	{
		public static ZoneDestinyArenaRankConfigCategory Instance;
		public override Type ConfigType => typeof (ZoneDestinyArenaRankConfig);
		public override string ConfigFile => @"DestinyArena/ZoneDestinyArenaRankConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
