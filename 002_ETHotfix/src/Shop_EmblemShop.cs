/*
 * Emblem shop handler. Refreshes need IsRefresh on the config. When not forced, a refresh spends a
 * free daily refresh if one is left, otherwise 100 diamonds. Fate-box rewards take the random seed
 * stored with the shop item.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 勋章商店
	/// </summary>
    public class Shop_EmblemShop : AShopHandler
    {
		public Shop_EmblemShop(ShopsConfig config) : base(config)
		{
		}

		public override string DoRefreshShop(Role role, bool isForce)
		{
			var shop = role.GetShop(ID) as EmblemShop;
			if (shop == null)
			{
				return "Activity_Expired";
			}
			ShopsConfig config = ShopsConfigCategory.Instance.Get(shop.ID);
			// Refresh is refused with Activity_Expired when the config turns refreshing off, even
			// when forced.
			if (!config.IsRefresh)
			{
				return "Activity_Expired";
			}
			if (!isForce)
			{
				string err = shop.CheckShopDailyRefreshCount();
				if (err != null)
				{
					return err;
				}
				//消耗刷新材料或钻石
				err = shop.CheckRefreshCost();
				if (err != null)
				{
					return err;
				}
				int maxDailyRefreshCount = shop.GetUsedDailyRefreshCount();

				bool isFreeRefresh = shop.IsFreeRefresh();
				if (isFreeRefresh)
				{
					shop.CostRefreshCount();
				}
				else
				{
					// Each paid refresh raises DiamondRefreshValue on the shop by one.
					shop.Domain.UseDiamond(100, config.RefRecord);
					shop.DiamondRefreshValue = shop.DiamondRefreshValue + 1;
				}
			}
			shop.RefreshShopGood();
			return null;
		}

		/// <summary>
		/// 奖励入包
		/// </summary>
		protected override void DoBonus(Role role, PlayShop shop, PlayShopConfig config, int itemId, int num, int magicType)
		{
			BonusInfo bonus = config.GetFirstBonus();
			if (bonus.Amount > 0)
			{
				ItemType type = ItemConfigCategory.Instance.GetItemType(itemId);
				if (type == ItemType.NorFateBoxId)
				{
					var shopItem = shop.ShopItems.QueryData(RadixHelper.UID(config.Id));
					// NorFateBoxId items use the seed saved in the shop's item data under the
					// goods' UID, or 0 when missing; other items use the config's bonus seed.
					long seed = shopItem?.QueryLong("seed") ?? 0;
					role.GiveBonus(type, itemId, bonus.Amount * num, Name, magicType, seed);
				}
				else
				{
					role.GiveBonus(bonus.Type, itemId, bonus.Amount * num, Name, magicType, bonus.Seed);
				}
			}
		}
	}
}
