/*
 * Base class for shop handlers. There is one instance per shop config, built through its
 * (ShopsConfig) constructor, and it works on the role's PlayShop with the same id. DoBuy spends
 * the price and uses up stock on limited goods. It then calls the virtual DoBonus and AddTaskProg
 * so subclasses can change rewards and progress. DoRefreshShop restocks the shop.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public abstract class AShopHandler : IShopHandler
	{
		public ShopsConfig Config;

		public AShopHandler(ShopsConfig config)
		{
			Config = config;
			this.ID = config.Id;
			this.Name = config.Name;
			// Index is the id as decimal text. TryStart stores the shop under this key, and the
			// shop creator parses it back with int.Parse.
			this.Index = ID.ToString();
		}

		public override DData Export()
		{
			DData dData = new DData();
			dData.Set("items", new DData());
			return dData;
		}

		/// <summary>
		/// 奖励入包
		/// </summary>
		protected virtual void DoBonus(Role role, PlayShop shop, PlayShopConfig config, int itemId, int num, int magicType)
		{
			BonusInfo bonus = config.GetFirstBonus();
			if (bonus.Amount > 0)
			{
				role.GiveBonus(bonus.Type, itemId, bonus.Amount * num, Name, magicType, bonus.Seed);
			}
		}

		/// <summary>
		/// 商店购买
		/// </summary>
		public virtual string DoBuy(Role role, int configId, int itemId, int num)
		{
			// Funds, stock and bag space are not rechecked here, so CheckBuy must pass first. A
			// missing shop yields an empty but non-null string, which callers treat as a failure.
			PlayShop shop = role.GetShop(ID);
			if (shop == null)
			{
				return string.Empty;
			}
			PlayShopConfig config = shop.GetGoodsConfig(configId);
			int price = shop.Domain.GetShopItemPrice(config);
			if (price > 0)
			{
				price *= num;
				switch (config.CostItem)
				{
					case (int)ItemType.Gold:
						role.UseGold(price, Name);
						break;
					case (int)ItemType.Diamond:
						role.UseDiamond(price, Name);
						break;
					default:
						role.CostItem(config.CostItem, price, Name);
						break;
				}
			}
			if (config.Limit > 0)
			{
				shop.CostBuyItem(configId, num);
			}
			DoBonus(role, shop, config, itemId, num, ID == 8 ? 0 : 101);
			LogToDB(role, shop, config, num, price);
			role.AddRecord(1036, num);
			AddTaskProg(role, num);
			return null;
		}

		public virtual string DoRefreshShop(Role role, bool isForce)
		{
			PlayShop shop = role.GetShop(ID);
			if (shop == null)
			{
				return "Activity_Expired";
			}
			if (!isForce)
			{
				// All checks come before any spending, so a refused refresh costs nothing; a
				// forced refresh skips both the checks and the costs.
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
				shop.CostRefreshCount();
				shop.CostRefreshItem();
			}
			shop.RefreshShopGood();
			return null;
		}

		protected virtual void AddTaskProg(Role role, int num)
		{
			role.AddDailyTaskProg(3, num);
		}

		protected void LogToDB(Role role, PlayShop shop, PlayShopConfig config, int num, int price)
		{
			try
			{
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}
	}
}
