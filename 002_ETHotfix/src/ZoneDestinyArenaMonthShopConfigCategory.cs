/*
 * Category for ZoneDestinyArenaMonthShopConfig rows from Shop/ZoneDestinyArenaMonthShopConfig.
 * EndInit runs base loading before it assigns this object to the static Instance.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ZoneDestinyArenaMonthShopConfigCategory : PlayShopConfigCategory
	{
		public static ZoneDestinyArenaMonthShopConfigCategory Instance;
		public override Type ConfigType => typeof (ZoneDestinyArenaMonthShopConfig);
		public override string ConfigFile => @"Shop/ZoneDestinyArenaMonthShopConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
