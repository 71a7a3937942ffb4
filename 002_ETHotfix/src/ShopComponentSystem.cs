/*
 * Builds and drives the shop system. At load it collects constructors for every AShopHandler and
 * PlayShop subtype by type name, creates one handler per enabled shop config keyed by shop id, and
 * installs a creator that rebuilds a role's PlayShop from its stored index and data. Purchase
 * requests read their arguments and run CheckBuy (config, unlock, goods, stock, funds and bag
 * space). Only then does the handler's DoBuy spend and reward, so every spending path depends on
 * that order. Refresh requests go straight to the handler, with a forced mode used when a shop is
 * first opened.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ETModel;

namespace ETHotfix
{
	public static partial class ShopComponentSystem
	{
		public static void LoadHandler(this ShopComponent self, bool reload)
		{
			// Clears prior state first. The factory must be filled before LoadShops, because every
			// shop looks its handler up there.
			self.Unload();
			self.LoadHandlerFactory();
			self.LoadShops(reload);
		}

		private static void LoadHandlerFactory(this ShopComponent self)
		{
			self.HandlerConstructors.Clear();

			List<Type> types = Game.EventSystem.GetSubclass(typeof(AShopHandler));
			foreach (Type type in types)
			{
				// Type.GetConstructor returns null for a subtype without a (ShopsConfig)
				// constructor, and Add throws if two subtypes share a simple type name.
				ConstructorInfo constructor = type.GetConstructor(new Type[] { typeof(ShopsConfig) });
				self.HandlerConstructors.Add(type.Name, constructor);
			}
		}

		public static AShopHandler GetHandler(this ShopComponent self, int id)
		{
			if (self.Handlers.TryGetValue(id, out var handler))
			{
				return handler as AShopHandler;
			}
			return null;
		}

		private static void LoadShops(this ShopComponent self, bool reload)
		{
			IConfig[] configs = ConfigComponent.Instance.GetAll(typeof(ShopsConfig));
			foreach (ShopsConfig config in configs)
			{
				self.LoadShop(config, reload);
			}
		}

		private static void LoadShop(this ShopComponent self, ShopsConfig config, bool reload)
		{
			// Channel-disabled shops get no handler, so later lookups by their id return null and
			// requests answer Data_Error.
			if(config.IsDisabledByChannel)
			{
				return;
			}
			AShopHandler handler;
			if (self.HandlerConstructors.TryGetValue(config.Handler, out var constructor))
			{
				handler = constructor.Invoke(new object[] { config }) as AShopHandler;
				// Handlers are keyed by config id, so a reload replaces the previous handler for
				// the same id.
				self.Handlers[config.Id] = handler;
			}
			else
			{
				// A config whose Handler names no known subtype falls back to Shop_Common, so the
				// table must contain that type.
				constructor = self.HandlerConstructors["Shop_Common"];
				handler = constructor.Invoke(new object[] { config }) as AShopHandler;
				self.Handlers[config.Id] = handler;
			}

			handler.Init();
		}

		public static void OnEnterWorld(this ShopComponent self, Role role)
		{
			// TryStart does nothing for shops the role already has, so repeat logins only add
			// newly qualifying shops.
			foreach (var item in self.Handlers)
			{
				item.Value.TryStart(role);
			}
		}

		public static DData SHOP_REFRESH(this ShopComponent self, Role role, DData args, bool isForce = false)
		{
			int id = args.QueryInt("id");
			var handler = self.GetHandler(id);
			if (handler == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			// A forced refresh may be the first contact, so the shop is created first. TryStart
			// itself calls back here with isForce true; by then the role has the shop, so that
			// inner TryStart returns at once.
			if (isForce)
			{
				handler.TryStart(role);
			}
			string err = handler.DoRefreshShop(role, isForce);
			if (err != null)
			{
				return ResponseUtil.CommonError(err);
			}
			return ResponseUtil.Success;
		}

		/// <summary>
		/// 商店购买
		/// </summary>
		public static DData SHOP_BUYITEM(this ShopComponent self, Role role, DData args)
		{
			int id = args.QueryInt("id");
			int goodsId = args.QueryInt("goodsId");
			int itemId = args.QueryInt("itemId");
			int num = args.QueryInt("num");

			// Zero or negative counts are rejected, and larger counts are capped at 9999, the same
			// upper bound CheckBuy enforces.
			if (num <= 0)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			num = Math.Min(num, 9999);
			int costId = 0;
			// costId is set only when the funds check fails; this caller does not read it.
			string err = self.CheckBuy(role, id, goodsId, itemId, num, ref costId);
			if (err != null)
			{
				return ResponseUtil.CommonError(err);
			}
			var handler = self.GetHandler(id);
			if (handler == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			err = handler.DoBuy(role, goodsId, itemId, num);
			if (err != null)
			{
				return ResponseUtil.CommonError(err);
			}
			return ResponseUtil.Success;
		}

		/// <summary>
		/// Same flow as SHOP_BUYITEM, but it returns the error key or null instead of a response.
		/// </summary>
		public static string BuyItem(this ShopComponent self, Role role, int shopId, int goodsId, int itemId, int num)
		{
			if (num <= 0)
			{
				return "Data_Error";
			}
			num = Math.Min(num, 9999);
			int costId = 0;
			string err = self.CheckBuy(role, shopId, goodsId, itemId, num, ref costId);
			if (err != null)
			{
				return err;
			}
			var handler = self.GetHandler(shopId);
			if (handler == null)
			{
				return "Data_Error";
			}
			err = handler.DoBuy(role, goodsId, itemId, num);
			if (err != null)
			{
				return err;
			}
			return null;
		}

		public static DData SHOP_BUYITEM_AUTO(this ShopComponent self, Role role, DData args)
		{
			int id = args.QueryInt("id");
			List<DData> list = args.QueryDataList("l", false);
			// Buys each listed goods in order from one shop. The first entry with a bad count or a
			// failed check or purchase ends the loop, and the response is Success either way, so
			// earlier entries stay bought.
			if (list != null && list.Count > 0)
			{
				foreach (var data in list)
				{
					int goodsId = data.QueryInt("goodsId");
					int itemId = data.QueryInt("itemId");
					int num = data.QueryInt("num");
					if (num <= 0)
					{
						return ResponseUtil.Success;
					}
					num = Math.Min(num, 9999);
					int costId = 0;
					string err = self.CheckBuy(role, id, goodsId, itemId, num, ref costId);
					if (err != null)
					{
						return ResponseUtil.Success;
					}
					var handler = self.GetHandler(id);
					if (handler == null)
					{
						return ResponseUtil.Success;
					}
					err = handler.DoBuy(role, goodsId, itemId, num);
					if (err != null)
					{
						return ResponseUtil.Success;
					}
				}
			}
			return ResponseUtil.Success;
		}


		public static void Awake(this ShopComponent self)
		{
			self.Load(false);
		}

		public static void Load(this ShopComponent self, bool reload = false)
		{
			// Constructors are filled before Creator is installed, since Creator looks them up
			// when rebuilding shops.
			self.LoadConstructors();
			self.Creator = (container, index, entityDB) =>
			{
				return self.Construct(container, index, entityDB);
			};
			self.LoadHandler(reload);
		}

		private static PlayShop Construct(this ShopComponent self, ShopContainer container, string index, DData entityDB)
		{
			// The index is the shop id as text, so "12" finds config 12, and a non-numeric index
			// throws in int.Parse. config.Entity names the PlayShop subtype to build.
			var config = ShopsConfigCategory.Instance.Get(int.Parse(index));
			if (config == null)
			{
				Log.Error("Can't find the Shop type of " + index);
				return null;
			}
			if (!self.Constructors.TryGetValue(config.Entity, out var constructor))
			{
				Log.Error("Can't find the activity type of " + config.Entity);
				return null;
			}

			return constructor.Invoke(new object[] { container, index, entityDB }) as PlayShop;
		}

		private static void LoadConstructors(this ShopComponent self)
		{
			self.Constructors.Clear();
			List<Type> types = Game.EventSystem.GetSubclass(typeof(PlayShop));
			// Each PlayShop subtype is looked up by its (DContainer, string, DData) constructor,
			// matching the arguments Construct passes.
			Type[] argTypes = new Type[] { typeof(DContainer), typeof(string), typeof(DData) };
			foreach (Type type in types)
			{
				self.Constructors.Add(type.Name, type.GetConstructor(argTypes));
			}
		}


		/// <summary>
		/// 购买检测
		/// 商店购买需要通过配置
		/// </summary>
		public static string CheckBuy(this ShopComponent self, Role role, int shopId, int configId, int itemId, int num, ref int costId)
		{
			// Checks return the first error key found; null means the purchase may go ahead.
			var shopConfig = ShopsConfigCategory.Instance.Get(shopId);
			if (shopConfig == null || shopConfig.Disable || shopConfig.IsDisabledByChannel || (shopConfig.Unlock > 0 && !role.IsUnlock(shopConfig.Unlock)))
			{
				return "Activity_Expired";
			}
			var shop = role.GetShop(shopId);
			if (shop == null)
			{
				return "Activity_Expired";
			}
			var buyConfig = shop.GetGoodsConfig(configId);
			if (buyConfig == null)
			{
				return "Data_Error";
			}
			// Repeats the caller's range check so that direct callers get the same 1 to 9999
			// bound.
			if (num <= 0 || num > 9999)
			{
				return "Data_Error";
			}

			var first = buyConfig.GetFirstBonus();
			// When the goods' first bonus names a class id, the client's itemId must equal it; a
			// class id of 0 lets any itemId through.
			if (first != null && first.ClassId > 0)
			{
				if (first.ClassId != itemId)
				{
					return "Data_Error";
				}
			}

			// Shop 31 accepts only goods that cost item 1016.
			if (shopId == 31 && buyConfig.CostItem != 1016)
			{
				return "Data_Error";
			}

			int chapter = role.Profile.BattleChapter;
			if (buyConfig is DailyShopConfig config)
			{
				// Daily goods with a chapter requirement stay locked until the role's battle
				// chapter reaches it; chapter 0 means no lock.
				if (config.Chapter > 0 && config.Chapter > chapter)
				{
					return "Activity_Locked";
				}
			}
			if(buyConfig is MysticalShopConfig)
			{
				// Mystical goods flagged "vip" in the shop's stored item data need an active
				// season card.
				var shopItem = shop.ShopItems.QueryData(RadixHelper.UID(configId));
				if(shopItem != null && !role.IsInSeasonCard() && shopItem.QueryBoolean("vip"))
				{
					return "VipCardUnlockCanBuy";
				}
			}
			if (buyConfig.Limit > 0)
			{
				if (shop.IsSellout(configId, num))
				{
					return "Shop_Item_NoEnough";
				}
			}
			// On a funds failure, costId reports the cost item that was short.
			string err = self.CheckCurrencyCost(role, shop, buyConfig, num);
			if (err != null)
			{
				costId = buyConfig.CostItem;
				return err;
			}
			var bonusInfos = buyConfig.GetBonusInfos();
			foreach (var info in bonusInfos)
			{
				// These bonus types skip the bag-space check.
				switch (info.Type)
				{
					case ItemType.Card:  
					case ItemType.TrainResource:
					case ItemType.ExpMedicineResource:

					case ItemType.BattleOrder:
					case ItemType.ChampionOrder:
					case ItemType.SPOrder:
						continue;
				}
				if (num <= 1)
				{
					err = role.CheckBonus(info);
				}
				else
				{
					// For several units the bonus is repeated num times, so space is checked for
					// all of them together; for example, num 3 checks a list of three copies.
					List<BonusInfo> list = new List<BonusInfo>();
					for (int i = 0; i < num; i++)
					{
						list.Add(info);
					}
					err = role.CheckBonus(list);
				}

				if (err != null)
				{
					return err;
				}
			}
			return err;
		}

		/// <summary>
		/// 货币检测
		/// </summary>
		public static string CheckCurrencyCost(this ShopComponent self, Role role, PlayShop shop, PlayShopConfig config, int num)
		{
			// Total cost is unit price times num. Each cost type has its own error key, and types
			// without a case get NotEnough_Item.
			int price = role.GetShopItemPrice(config);
			switch ((ItemType)config.CostItem)
			{
				case ItemType.Gold:
					if (!role.CheckGold(price * num))
					{
						return "NotEnough_Gold";
					}
					break;
				case ItemType.Diamond:
					if (!role.CheckDiamond(price * num))
					{
						return "NotEnough_Diamond";
					}
					break;
				case ItemType.LadderCoin:
					if (!role.CheckCost(config.CostItem, price * num))
					{
						return "Ladder_Gold_NoEnough";
					}
					break;
				case ItemType.ArenaGold:
					if (!role.CheckCost(config.CostItem, price * num))
					{
						return "Arena_Gold_NoEnough";
					}
					break;
				case ItemType.DismissCoin:
					if (!role.CheckCost(config.CostItem, price * num))
					{
						return "DismissCoin_NoEnough";
					}
					break;
				case ItemType.LegionCoin:
					if (!role.CheckCost(config.CostItem, price * num))
					{
						return "LegionCoin_NoEnough";
					}
					break;
				case ItemType.TrialCoin:
					if (!role.CheckCost(config.CostItem, price * num))
					{
						return "TrialPrint_NoEnough";
					}
					break;
				case ItemType.RemnantCoin:
					if (!role.CheckCost(config.CostItem, price * num))
					{
						return "RemnantCoin_NoEnough";
					}
					break;
				default:
					if (!role.CheckCost(config.CostItem, price * num))
					{
						return "NotEnough_Item";
					}
					break;
			}
			return null;
		}

		/// <summary>
		/// 刷新检测
		/// </summary>
		public static string CheckRefresh(this ShopComponent self, Role role, int shopId)
		{
			// Always returns null, so it never blocks a refresh.
			return null;
		}

		/// <summary>
		/// 每日签到重置消耗的钻石数量
		/// </summary>
		public static int DAILY_SIGN_MISS_COST = 50;
	}
}
