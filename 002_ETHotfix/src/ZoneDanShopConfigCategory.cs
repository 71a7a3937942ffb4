/*
 * Category for ZoneDanShopConfig rows from Shop/ZoneDanShopConfig. EndInit completes base loading
 * before it sets the static Instance to this object.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ZoneDanShopConfigCategory : PlayShopConfigCategory
	{
		public static ZoneDanShopConfigCategory Instance;
		public override Type ConfigType => typeof (ZoneDanShopConfig);
		public override string ConfigFile => @"Shop/ZoneDanShopConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
