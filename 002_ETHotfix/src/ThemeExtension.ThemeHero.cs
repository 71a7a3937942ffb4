using ETModel;

namespace ETHotfix
{
	public static partial class ThemeExtension
	{
		/// <summary>
		/// 英雄活动圣物等级: the holy item level the theme hero play's team fights with (PlayerExtension's
		/// ThemeHero team; 0 leaves it out). Kept on the theme under "hl" (key guessed, as the trial's "Hl").
		/// </summary>
		public static int GetThemeHeroHolyItemLv(this Theme self)
		{
			return self.GetInt("hl", 0);
		}

		/// <summary>
		/// 英雄活动战斗掉落坐标物品的概率（百分比）。The 30% is guessed: no table names it.
		/// </summary>
		public static int GetDropItemProp(ThemeHeroPlay self)
		{
			return 30;
		}
	}
}
