using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeExtension
	{
		/// <summary>
		/// 精选英雄增强包的奖励：所买档位（giftId）那一行自己的五对 BonusId/BonusNum，不带自选礼包的自选奖励
		/// （ThemeComponentSystem.BonusFrontGift 用它代替配置奖励）
		/// </summary>
		public static List<BonusInfo> GetHeroBoostBonus(this ThemeHeroBoostGift self, int giftId)
		{
			// Guessed: the pack's own list is its row's bonus pairs (HeroBoostGiftConfig_2051); nothing shows the selected unit (SelectUnit) changing it.
			return self.GetConfig(giftId)?.GetBonusInfos() ?? new List<BonusInfo>();
		}
	}
}
