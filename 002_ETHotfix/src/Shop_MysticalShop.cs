/*
 * Mystical shop handler. It works like the emblem shop, but paid refreshes cost 20 diamonds and
 * used free refreshes come back over time. A timer in DiamondRefreshTime starts at the first free
 * refresh, and on each later refresh every full 2*3600 elapsed returns one use. Refreshes also
 * advance daily task 17 and theme 44, and non-forced ones also advance task record 1096.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 神秘商店
	/// </summary>
	public class Shop_MysticalShop : AShopHandler
	{
		public Shop_MysticalShop(ShopsConfig config) : base(config)
		{
		}

		public override string DoRefreshShop(Role role, bool isForce)
		{
			var shop = role.GetShop(ID) as MysticalShop;
			if (shop == null)
			{
				return "Activity_Expired";
			}
			ShopsConfig config = ShopsConfigCategory.Instance.Get(shop.ID);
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
				if (shop.DiamondRefreshTime != 0)
				{
					int now = DateMgr.Game.Now;
					// Example: timer 1000, now 16000. The 15000 elapsed gives add 2, so the used
					// count drops by 2 (not below 0) and the timer moves to 15400, leaving the
					// extra 600 to count next time.
					int between = now - shop.DiamondRefreshTime;
					int add = between / (2 * 3600);
					maxDailyRefreshCount -= add;
					if (maxDailyRefreshCount <= 0)
					{
						maxDailyRefreshCount = 0;
					}
					PlayShop.DailyRefreshValue.Set(role.Daily, shop.ID, maxDailyRefreshCount);
					// With nothing left to return, the timer stops; the next free refresh restarts
					// it.
					if (maxDailyRefreshCount == 0)
					{
						shop.DiamondRefreshTime = 0;
					}
					else
					{
						shop.DiamondRefreshTime += add * (2 * 3600);
					}
				}

				int dailyRefreshCount = shop.GetMaxDailyRefreshCount();

				bool isFreeRefresh = shop.IsFreeRefresh();
				if (isFreeRefresh)
				{
					// Only starts the timer if it is not already running, so partial progress
					// already made is kept.
					if (shop.DiamondRefreshTime == 0)
					{
						shop.DiamondRefreshTime = DateMgr.Game.Now;
					}
					shop.CostRefreshCount();
				}
				else
				{
					shop.Domain.UseDiamond(20, config.RefRecord);
					shop.DiamondRefreshValue = shop.DiamondRefreshValue + 1;
				}
				role.AddTaskRecord(1096, 1);
			}
			shop.RefreshShopGood();
			role.AddDailyTaskProg(17, 1);
			role.AddThemeProg(44, 1);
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
