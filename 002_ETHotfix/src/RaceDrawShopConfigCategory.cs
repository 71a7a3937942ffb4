/*
 * Registers the draw-shop category on the play-shop base, pointing it at RaceDrawShopConfig rows
 * and the Shop/RaceDrawShopConfig file.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>抽卡商城配置</summary>
	[ConfigAttribute((int)ETModel.ConfigType.Config)]
	public class RaceDrawShopConfigCategory: PlayShopConfigCategory
	{
		public static RaceDrawShopConfigCategory Instance;
		public override System.Type ConfigType => typeof(RaceDrawShopConfig);
		public override string ConfigFile => "Shop/RaceDrawShopConfig";
		
		public override void EndInit()
		{
			base.EndInit();
			// Set after base.EndInit returns, so Instance stays null until then.
			Instance = this;
		}
	}
}
