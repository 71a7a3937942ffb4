/*
 * Category for ZoneDestinyArenaCupRankConfig rows from DestinyArena/ZoneDestinyArenaCupRankConfig.
 * EndInit runs base loading first, then stores this object in the static Instance.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ZoneDestinyArenaCupRankConfigCategory : RankBonusConfigCategory
	{
		public static ZoneDestinyArenaCupRankConfigCategory Instance;
		public override Type ConfigType => typeof (ZoneDestinyArenaCupRankConfig);
		public override string ConfigFile => @"DestinyArena/ZoneDestinyArenaCupRankConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
