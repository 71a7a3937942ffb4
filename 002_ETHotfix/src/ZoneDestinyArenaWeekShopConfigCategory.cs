/*
 * Category for ZoneDestinyArenaWeekShopConfig rows from Shop/ZoneDestinyArenaWeekShopConfig.
 * EndInit completes base loading first, then sets the static Instance to this object.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ZoneDestinyArenaWeekShopConfigCategory : PlayShopConfigCategory
	{
		public static ZoneDestinyArenaWeekShopConfigCategory Instance;
		public override Type ConfigType => typeof (ZoneDestinyArenaWeekShopConfig);
		public override string ConfigFile => @"Shop/ZoneDestinyArenaWeekShopConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
