/*
 * Arena shop handler. Card rewards are scaled by the gold of the player's last cleared level, and
 * equipment and small or big pack purchases are recorded.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 商店-竞技场
	/// </summary>
    public class Shop_Arena : AShopHandler
    {
		public Shop_Arena(ShopsConfig config) : base(config)
		{
		}

		/// <summary>
		/// 奖励入包
		/// </summary>
		protected override void DoBonus(Role role, PlayShop shop, PlayShopConfig config, int itemId, int num, int magicType)
		{
			BonusInfo bonus = config.GetFirstBonus();
			int amount = bonus.Amount * num;
			ItemType itemType = ItemConfigCategory.Instance.GetItemType(bonus.ClassId);
			switch (itemType)
			{
				case ItemType.Card:
					int tempChapter;
					int tempLevel;
					tempChapter = role.Profile.BattleChapter;
					// The last cleared level is one below the current one. At level 1 it wraps to
					// the last level of the previous chapter, e.g. chapter 3 level 1 gives chapter
					// 2 at GetLevelNum(2).
					tempLevel = role.Profile.BattleLevel - 1;
					if (tempLevel <= 0)
					{
						tempChapter--;
						int tempNum = LevelHelper.Instance.GetLevelNum(tempChapter);
						tempLevel = tempNum;
					}
					amount *= LevelHelper.Instance.GetLevelGold(tempChapter, tempLevel);
					break;
				case ItemType.Equip:
					role.Player.AddGlobalAttrRecord(GlobalAttrRequire.ShopBuyEquip, amount);
					break;
				case ItemType.Packs:
					var boxConfig = BoxConfigCategory.Instance.GetConfig(bonus.ClassId);
					if (boxConfig.BoxType.Is(BoxType.SmallPackage) || boxConfig.BoxType.Is(BoxType.BigPackage))
					{
						role.Player.AddGlobalAttrRecord(GlobalAttrRequire.ShopBuyEquip, amount);
					}
					break;
			}
			// The reward uses the bonus class id, not the itemId argument; CheckBuy has matched
			// the two when a class id is set.
			if (amount > 0)
			{
				role.GiveBonus(bonus.Type, bonus.ClassId, amount, Name, magicType, bonus.Seed);
			}
		}
	}
}
