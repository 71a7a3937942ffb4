/*
 * Keeps each player's shop stock and refresh limits in step with the shop config tables. Stock is
 * held in ShopItems, with one entry per good recording its remaining "num" and its "item".
 * Purchases lower "num" through CostBuyItem. A refresh passes through CheckShopDailyRefreshCount
 * and CheckRefreshCost, which return null to allow it or an error key to refuse it, and then
 * CostRefreshCount and CostRefreshItem. The daily, weekly and monthly ticks send each shop to a
 * type-specific RefreshShop, but only when the tick matches the shop's configured IntervalUnit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
	public static class ShopExtension
	{
		public static ShopsConfig GetConfig(this PlayShop self)
		{
			return ShopsConfigCategory.Instance.Get(self.ID);
		}
		
		/// <summary>
		/// 检查道具是否售罄
		/// </summary>
		/// <returns></returns>
		public static bool IsSellout(this PlayShop self, int configId, int num)
		{
			// Returns true when the remaining stock cannot cover the request: with 2 left, asking
			// for 3 is sold out but asking for 2 is not.
			int left = self.GetItemCount(configId);
			return left < num;
		}

		public static int GetItemCount(this PlayShop self, int configId)
		{
			// Each step is null-conditional, so a missing ShopItems or a good with no entry counts
			// as 0 left, which IsSellout treats as sold out for any positive request.
			return self.ShopItems?.QueryData(RadixHelper.UID(configId))?.QueryInt("num") ?? 0;
		}
		
		/// <summary>
		/// 获取当前所有物品配置表
		/// </summary>
		/// <returns></returns>
		public static PlayShopConfigCategory GetGoodsCategory(this PlayShop self)
		{
			// Unlike GetGoodsConfig, this does not guard the result of Get, so it relies on the
			// shop ID being present in ShopsConfigCategory.
			return ShopsConfigCategory.Instance.Get(self.ID).GetCategory();
		}
		
		/// <summary>
		/// 获取道具配置表
		/// </summary>
		/// <returns></returns>
		public static PlayShopConfig GetGoodsConfig(this PlayShop self, int configId)
		{
			return self.GetGoodsCategory()?.Get(configId);
		}


		/// <summary>
		/// 获取对应商店是否有次数限制
		/// </summary>
		public static bool GetLimitRefresh(this PlayShop self)
		{
			ShopsConfig config = ShopsConfigCategory.Instance.Get(self.ID);
			return config.LimitRefresh;
		}
		
		/// <summary>
		/// 获取对应商店的刷新次数
		/// </summary>
		public static int GetRefreshCount(this PlayShop self)
		{
			ShopsConfig config = ShopsConfigCategory.Instance.Get(self.ID);
			// A shop configured as not refreshable reports 0, and GetMaxDailyRefreshCount passes
			// that 0 on, so CheckShopDailyRefreshCount rejects it with Shop_NoRefreshCount.
			if (!config.IsRefresh)
			{
				return 0;
			}

			return config.RefreshCount;
		}
		
		/// <summary>
		/// 获取商店已刷新次数
		/// </summary>
		public static int GetUsedDailyRefreshCount(this PlayShop self)
		{
			ShopsConfig config = ShopsConfigCategory.Instance.Get(self.ID);
			// Counters are kept per period object of the domain and per shop ID. An IntervalUnit
			// other than the three handled units falls through to 0, so such a shop never counts
			// as having used a refresh.
			switch (config.IntervalUnit)
			{
				case TimeUnitType.Daily:
					return PlayShop.DailyRefreshValue.Get(self.Domain.Daily, self.ID);
				case TimeUnitType.Weekly:
					return PlayShop.WeeklyRefreshValue.Get(self.Domain.Weekly, self.ID);
				case TimeUnitType.Monthly:
					return PlayShop.MonthlyRefreshValue.Get(self.Domain.Monthly, self.ID);
			}

			return 0;
		}

		
		/// <summary>
		/// 刷新商店道具后，扣除对应点数
		/// </summary>
		public static void CostRefreshCount(this PlayShop self)
		{
			ShopsConfig config = ShopsConfigCategory.Instance.Get(self.ID);
			// Adds one use to the counter that GetUsedDailyRefreshCount reads for the same
			// IntervalUnit. For any other unit nothing is recorded.
			switch (config.IntervalUnit)
			{
				case TimeUnitType.Daily:
					PlayShop.DailyRefreshValue.Add(self.Domain.Daily, self.ID, 1);
					break;
				case TimeUnitType.Weekly:
					PlayShop.WeeklyRefreshValue.Add(self.Domain.Weekly, self.ID, 1);
					break;
				case TimeUnitType.Monthly:
					PlayShop.MonthlyRefreshValue.Add(self.Domain.Monthly, self.ID, 1);
					break;
			}
		}

		
		/// <summary>
		/// 检查是否可以刷新商店道具
		/// </summary>
		/// <returns></returns>
		public static string CheckRefreshCost(this PlayShop self)
		{
			ShopsConfig config = ShopsConfigCategory.Instance.Get(self.ID);
			if (!config.IsRefresh)
			{
				return "Shop_NoRefresh";
			}
			// Mystical and emblem shops skip the configured cost entirely. A free refresh passes,
			// and a paid one only needs the diamond balance to reach a fixed threshold (20 here,
			// 100 for emblem). Nothing is deducted at this point.
			if (self is MysticalShop mSh)
			{
				if (!mSh.IsFreeRefresh())
				{
					if (self.Domain.Profile.Diamond >= 20)
					{
						return null;
					}
					return "NotEnough_Diamond";
				}
				return null;
			}
			if (self is EmblemShop eSh)
			{
				if (!eSh.IsFreeRefresh())
				{
					if (self.Domain.Profile.Diamond >= 100)
					{
						return null;
					}
					return "NotEnough_Diamond";
				}
				return null;
			}

			// For other shops the config names the cost item: 1001 goes through the gold check,
			// 1002 through the diamond check, and any other ID is compared against the domain's
			// held count of that item.
			switch (config.RefCostItem)
			{
				case 1001:
					if (!self.Domain.CheckGold(config.RefCostICount))
					{
						return "NotEnough_Gold";
					}

					break;
				case 1002:
					if (!self.Domain.CheckDiamond(config.RefCostICount))
					{
						return "NotEnough_Diamond";
					}

					break;
				default:
					if (config.RefCostICount > self.Domain.GetItemNum(config.RefCostItem))
					{
						return "NotEnough_Item";
					}

					break;
			}

			return null;
		}
		
		/// <summary>
		/// 检查对应商店是否还有每日免费刷新点数
		/// </summary>
		/// <returns></returns>
		public static string CheckShopDailyRefreshCount(this PlayShop self)
		{
			// Shops without LimitRefresh are never capped here. Only CheckRefreshCost can still
			// refuse them.
			if(!self.GetLimitRefresh()) return null;
			int maxCount = self.GetMaxDailyRefreshCount();
			if (maxCount <= 0)
			{
				return "Shop_NoRefreshCount";
			}
			// Once free refreshes are used up, mystical and emblem shops are capped on
			// DiamondRefreshValue (100 and 30 respectively) instead of on the period counter.
			// OnDaily resets that value to 0.
			if (self is MysticalShop mSh)
			{
				if(!mSh.IsFreeRefresh())
				{
					if (mSh.DiamondRefreshValue >= 100)
					{
						return "Shop_MaxRefreshCount";
					}
					return null;
				}
				return null;
			}
			if (self is EmblemShop eSh)
			{
				if(!eSh.IsFreeRefresh())
				{
					if (eSh.DiamondRefreshValue >= 30)
					{
						return "Shop_MaxRefreshCount";
					}
					return null;
				}
				return null;
			}

			// Example: with a maximum of 3 and 3 refreshes recorded for the current period, this
			// returns Shop_MaxRefreshCount.
			if (self.GetUsedDailyRefreshCount() >= maxCount)
			{
				return "Shop_MaxRefreshCount";
			}

			return null;
		}

		/// <summary>
		/// 获取商店每日最大刷新点数
		/// </summary>
		public static int GetMaxDailyRefreshCount(this PlayShop self)
		{
			return self.GetRefreshCount();
		}

		/// <summary>
		/// 检查神秘商店是否还有免费刷新次数
		/// </summary>
		/// <returns></returns>
		public static bool IsFreeRefresh(this PlayShop self)
		{
			// Mystical shops regain one free refresh for every full 7200 units of DateMgr.Game.Now
			// since DiamondRefreshTime. For example, with max 3 and used 3, a gap of 5000 gives
			// remain 0 (not free), and a gap of 7200 gives remain 1 (free). A time of 0 means no
			// recovery is tracked, so only max against used decides.
			if (self is MysticalShop mSh)
			{
				int max = mSh.GetMaxDailyRefreshCount();// 获取商店每日最大刷新点数
				int used = mSh.GetUsedDailyRefreshCount();// 获取商店已刷新次数
				int now = DateMgr.Game.Now;
				int last = mSh.DiamondRefreshTime;
				if (last == 0) return max > used;
				int diff = now - last;
				int recovery = diff > 0 ? diff / 7200 : 0;
				int remain = max - used + recovery;
				return remain > 0;
			}
			// Emblem shops have no time recovery. Their refresh is free only while the period
			// counter is below the configured maximum.
			if (self is EmblemShop eSh)
			{
				int max = eSh.GetMaxDailyRefreshCount();// 获取商店每日最大刷新点数
				int used = eSh.GetUsedDailyRefreshCount();// 获取商店已刷新次数
				int remain = max - used;
				return remain > 0;
			}

			return false;
		}

		/// <summary>
		/// 检查神秘商店是否免费刷新次数到最大上限
		/// </summary>
		/// <returns></returns>
		public static bool IsMaxRefresh(this PlayShop self)
		{
			// For mystical shops, remain >= max reduces to recovery >= used, meaning enough time
			// has passed to restore every used refresh. A DiamondRefreshTime of 0, as left by
			// OnDaily, always counts as full.
			if (self is MysticalShop mSh)
			{
				int max = mSh.GetMaxDailyRefreshCount();// 获取商店每日最大刷新点数
				int used = mSh.GetUsedDailyRefreshCount();// 获取商店已刷新次数
				int now = DateMgr.Game.Now;
				int last = mSh.DiamondRefreshTime;
				if (last == 0) return true;
				int diff = now - last;
				int recovery = diff > 0 ? diff / 7200 : 0;
				int remain = max - used + recovery;
				return remain >= max;
			}
			if (self is EmblemShop eSh)
			{
				int max = eSh.GetMaxDailyRefreshCount();// 获取商店每日最大刷新点数
				int used = eSh.GetUsedDailyRefreshCount();// 获取商店已刷新次数
				// An emblem shop counts as full only when nothing has been used this period and
				// the maximum is above zero.
				if (max > used) return used == 0;
				return false;
			}

			return false;
		}

		
		/// <summary>
		/// 刷新商店道具后，扣除物品消耗
		/// </summary>
		public static void CostRefreshItem(this PlayShop self)
		{
			ShopsConfig config = ShopsConfigCategory.Instance.Get(self.ID);
			if (!config.IsRefresh)
			{
				return;
			}

			// Deducts the configured cost using the same 1001/1002/other split as
			// CheckRefreshCost, passing RefRecord along. This happens for every shop type,
			// including the mystical and emblem shops whose check used diamond thresholds instead.
			switch (config.RefCostItem)
			{
				case 1001:
					self.Domain.UseGold(config.RefCostICount, config.RefRecord);
					break;
				case 1002:
					self.Domain.UseDiamond(config.RefCostICount, config.RefRecord);
					break;
				default:
					self.Domain.CostItem(config.RefCostItem, config.RefCostICount, config.RefRecord);
					break;
			}
		}

		
		/// <summary>
		/// 购买道具后，扣除对应数量
		/// </summary>
		public static void CostBuyItem(this PlayShop self, int configId, int num)
		{
			// Decrements "num" in place on the existing entry, then writes the entry and the whole
			// container back through their setters. The existing comment marks the final
			// reassignment as required.
			var old = self.ShopItems;
			var key = RadixHelper.UID(configId);
			var item = old.QueryData(key);
			int oldCount = item?.QueryInt("num") ?? 0;
			item.Set("num", oldCount - num);
			old.Set(key, item);
			self.ShopItems = old;//这句必须有
		}

		/// <summary>
		/// 每日商店刷新检查
		/// </summary>
		/// <param name="self"></param>
		public static void UpdateDaily(this ShopContainer self)
		{
			// Each shop's private OnDaily decides for itself whether it resets or restocks. The
			// weekly and monthly versions below follow the same pattern.
			foreach (PlayShop item in self.Values)
			{
				item.OnDaily();
			}
		}
		
		/// <summary>
		/// 每周商店刷新检查
		/// </summary>
		/// <param name="self"></param>
		public static void UpdateWeekly(this ShopContainer self)
		{
			foreach (PlayShop item in self.Values)
			{
				item.OnWeekly();
			}
		}
		
		/// <summary>
		/// 每月商店刷新检查
		/// </summary>
		/// <param name="self"></param>
		public static void UpdateMonthly(this ShopContainer self)
		{
			foreach (PlayShop item in self.Values)
			{
				item.OnMonthly();
			}
		}
		
		
		/// <summary>
		/// The mystical and emblem diamond counters are reset before the interval check in
		/// RefreshShopGood, so the reset happens every daily tick even if the shop restocks on a
		/// different unit. RemnantShop is skipped on daily and weekly ticks but not on monthly
		/// ones.
		/// </summary>
		private static void OnDaily(this PlayShop self)
		{
			if (self is MysticalShop mSh)
			{
				mSh.DiamondRefreshValue = 0;
				mSh.DiamondRefreshTime = 0;
				RefreshShopGood(self, TimeUnitType.Daily);
				return;
			}
			if (self is EmblemShop eSh)
			{
				eSh.DiamondRefreshValue = 0;
				RefreshShopGood(self, TimeUnitType.Daily);
				return;
			}
			if (self is RemnantShop) return;
			RefreshShopGood(self, TimeUnitType.Daily);
		}

		private static void OnWeekly(this PlayShop self)
		{
			if (self is RemnantShop) return;
			RefreshShopGood(self, TimeUnitType.Weekly);
		}

		private static void OnMonthly(this PlayShop self)
		{
			RefreshShopGood(self, TimeUnitType.Monthly);
		}


		
		private static void RefreshShopGood(this PlayShop self, TimeUnitType type)
		{
			ShopsConfig config = ShopsConfigCategory.Instance.Get(self.ID);
			// This gate is what ties each shop to its own IntervalUnit. Without it, every shop
			// would restock on all three ticks.
			if(config.IntervalUnit!=type) return;
			self.RefreshShopGood();
		}

		public static void RefreshShopGood(this PlayShop self)
		{
			// Extension overloads are chosen at compile time, so calling RefreshShop on a
			// PlayShop-typed value would always reach the generic version. This switch on the
			// runtime type routes each shop to its specialised overload, and types not listed fall
			// to the generic one.
			switch (self)
			{
				case DailyShop shop:
					RefreshShop(shop);
					break;
				case LadderShop shop:
					RefreshShop(shop);
					break;
				case TrialShop shop:
					RefreshShop(shop);
					break;
				case MysticalShop shop:
					RefreshShop(shop);
					break;
				case EmblemShop shop:
					RefreshShop(shop);
					break;
				case CastlePeakShop shop:
					RefreshShop(shop);
					break;
				case DiceShop shop:
					RefreshShop(shop);
					break;
				case GodRegionShop shop:
					RefreshShop(shop);
					break;
				default:
					RefreshShop(self);
					break;
			}
			
		}

		
		
		public static void RefreshShop(this DailyShop self)
		{
			// Builds a fresh container listing every daily-shop config at its Limit with BonusId1
			// as the item, then assigns the property to itself so the setter runs after the
			// in-place additions.
			self.ShopItems = new DData();
			ICollection<PlayShopConfig> configs = DailyShopConfigCategory.Instance.Values;
			foreach (var configG in configs)
			{
				var config = configG as DailyShopConfig;
				self.ShopItems.Add(RadixHelper.UID(config.Id), new DData("num", config.Limit, "item", config.BonusId1));
			}

			self.ShopItems = self.ShopItems;
		}

		public static void RefreshShop(this LadderShop self)
		{
			self.ShopItems = new DData();
			ICollection<PlayShopConfig> configs = LadderShopConfigCategory.Instance.Values;
			// MLockType 2 goods require record 1046 at quality 5 or above, type 3 goods require
			// slot 201 unlocked, and every other type is always listed.
			bool isSs = self.Domain.GetRecord(1046).IsQualityGreaterOrEqual(5);
			bool isSl = self.Domain.IsSlotUnlock(201);
			foreach (var configG in configs)
			{
				var config = configG as LadderShopConfig;
				bool iCan = false;
				switch (config.MLockType)
				{
					case 2:
						iCan = isSs;
						break;
					case 3:
						iCan = isSl;
						break;
					default:
						iCan = true;
						break;
				}

				if (iCan)
				{
					self.ShopItems.Add(RadixHelper.UID(config.Id),
						new DData("num", config.Limit, "item", config.BonusId1));
				}
			}

			self.ShopItems = self.ShopItems;
		}

		public static void RefreshShop(this TrialShop self)
		{
			self.ShopItems = new DData();
			ICollection<PlayShopConfig> configs = TrialShopConfigCategory.Instance.Values;
			var randItems = new List<TrialShopConfig>();
			foreach (var configG in configs)
			{
				var config = configG as TrialShopConfig;
				// Non-random configs are always stocked. Random ones form a pool from which
				// SelectItems draws up to 3, or the whole pool if it has fewer.
				if (config.IsRandom)
				{
					randItems.Add(config);
				}
				else
				{
					self.ShopItems.Add(RadixHelper.UID(config.Id),
						new DData("num", config.Limit, "item", config.BonusId1));
				}
			}

			if (randItems != null && randItems.Count > 0)
			{
				var min = Math.Min(randItems.Count, 3);
				if (min > 0)
				{
					var rand = RandomX.I.SelectItems<TrialShopConfig>(randItems, min);
					foreach (var config in rand)
					{
						self.ShopItems.Add(RadixHelper.UID(config.BonusId1),
							new DData("num", config.Limit, "item", config.BonusId1));
					}
				}
			}
			self.ShopItems = self.ShopItems;
		}
		public static void RefreshShop(this MysticalShop self)
		{
			self.ShopItems = new DData();
			ICollection<PlayShopConfig> configs = MysticalShopConfigCategory.Instance.Values;
			Dictionary<int, List<MysticalShopConfig>> cats = new Dictionary<int, List<MysticalShopConfig>>();
			// Maps group to the number of weighted draws: 6 for group 0 and 2 for group 1.
			Dictionary<int, int> criteria = new Dictionary<int, int>() { { 0, 6 }, { 1, 2 } };
			int battleChapter = self.Domain.Profile.BattleChapter;
			bool isSs = self.Domain.GetRecord(1046).IsQualityGreaterOrEqual(5);
			bool isSl = self.Domain.IsSlotUnlock(201);
			foreach (var configG in configs)
			{
				var config = configG as MysticalShopConfig;
				if (!cats.ContainsKey(config.Group))
				{
					cats.Add(config.Group, new List<MysticalShopConfig>());
				}
				// Type 1 is gated on the profile's battle chapter reaching MLockValue, and types 2
				// and 3 use the same gates as the ladder shop. A group whose configs are all
				// filtered out still gets an empty list.
				switch (config.MLockType)
				{
					case 1:
						if (battleChapter >= config.MLockValue)
						{
							cats[config.Group].Add(config);
						}
						break;
					case 2:
						if (isSs)
						{
							cats[config.Group].Add(config);
						}
						break;
					case 3:
						if (isSl)
						{
							cats[config.Group].Add(config);
						}
						break;
					default:
						cats[config.Group].Add(config);
						break;
				}
			}

			List<MysticalShopConfig> vips = new List<MysticalShopConfig>();
			foreach (var item in cats)
			{
				List<int> weights = new List<int>();
				foreach (var citem in item.Value)
				{
					weights.Add(citem.Weight);
				}

				var idxs = self.SelectWeightedIndexes(weights, criteria[item.Key]);
				var selects = new List<MysticalShopConfig>();
				foreach (var idx in idxs)
				{
					selects.Add(item.Value[idx]);
				}

				// Picks are taken in draw order. In group 0, picks 0 to 3 become normal stock and
				// picks 4 and 5 become vip entries. All picks in group 1 are normal.
				int i = 0;
				foreach (var select in selects)
				{
					if (item.Key == 1)
					{
						self.ShopItems.Add(RadixHelper.UID(select.Id),
							new DData("num", select.Limit, "item", select.BonusId1));
					}
					else
					{
						if (i <= 3)
						{
							self.ShopItems.Add(RadixHelper.UID(select.Id),
								new DData("num", select.Limit, "item", select.BonusId1));
						}
						else
						{
							if(!vips.Contains(select)) vips.Add(select);
						}
					}

					i++;
				}
			}

			if (vips.Count > 0)
			{
				foreach (var select in vips)
				{
					// Vip goods are added after all groups, and their entry carries an extra "vip"
					// flag set to true.
					self.ShopItems.Add(RadixHelper.UID(select.Id),
						new DData("num", select.Limit, "item", select.BonusId1, "vip", true));
				}
			}

			self.ShopItems = self.ShopItems;
		}

		public static List<int> SelectWeightedIndexes(this MysticalShop self, List<int> weights, int count)
		{
			// Throws when the list is empty, or when count is zero or more than the number of
			// weights. When count equals the number of weights, every index is returned in order
			// without drawing.
			if (weights == null || weights.Count == 0)
				throw new ArgumentException("null");

			if (count <= 0 || count > weights.Count)
				throw new ArgumentException("count");

			if (count == weights.Count) return Enumerable.Range(0, weights.Count).ToList();

			Random random = new Random();
			List<int> selectedIndexes = new List<int>();
			List<int> currentWeights = new List<int>(weights);
			List<int> indices = Enumerable.Range(0, weights.Count).ToList();

			for (int i = 0; i < count; i++)
			{
				// 计算总权重
				int totalWeight = currentWeights.Sum();
				// Yields a value in [0, totalWeight). Example: weights [5, 1, 4] give a total of
				// 10. A draw of 7 passes the cumulative sums 5 and 6 and lands at 10, so position
				// 2 is chosen.
				int randomValue = random.Next(totalWeight);// 生成随机数
				int cumulativeWeight = 0;
				int selectedIndex = -1;

				// 选择一个索引
				for (int j = 0; j < currentWeights.Count; j++)
				{
					cumulativeWeight += currentWeights[j];
					if (randomValue < cumulativeWeight)
					{
						selectedIndex = j;
						break;
					}
				}

				// 将选择的索引添加到结果中
				int originalIndex = indices[selectedIndex];
				// Positions shift after each removal, so the parallel indices list turns a
				// position back into the caller's original index. After removing position 2 above,
				// weights become [5, 1] and indices [0, 1].
				selectedIndexes.Add(originalIndex);

				// 移除已选择的索引及其权重，以避免重复选择
				currentWeights.RemoveAt(selectedIndex);
				indices.RemoveAt(selectedIndex);
			}

			return selectedIndexes;
		}

		public static void RefreshShop(this CastlePeakShop self)
		{
			// Reuses and clears the existing container, or a new one if none exists. Items come
			// from the first bonus's ClassId rather than BonusId1, and only MLockType 2 is gated,
			// on record 1046 at quality 5 or above.
			DData old = self.ShopItems ?? new DData();
			old.Clear();
			ICollection<PlayShopConfig> configs = self.GetGoodsCategory().Values;
			bool isSs = self.Domain.GetRecord(1046).IsQualityGreaterOrEqual(5);
			foreach (var configG in configs)
			{
				var config = configG as CastlePeakShopConfig;
				switch (config.MLockType)
				{
					case 2:
						if (isSs)
						{
							old.Add(RadixHelper.UID(config.Id),
								new DData("num", config.Limit, "item", config.GetFirstBonus().ClassId));
						}
						break;
					default:
						old.Add(RadixHelper.UID(config.Id),
							new DData("num", config.Limit, "item", config.GetFirstBonus().ClassId));
						break;
				}
			}

			self.ShopItems = old;
		}
		
		public static void RefreshShop(this GodRegionShop self)
		{
			// Follows the same steps and gate as the castle-peak restock, applied to
			// GodRegionShopConfig entries.
			DData old = self.ShopItems ?? new DData();
			old.Clear();
			ICollection<PlayShopConfig> configs = self.GetGoodsCategory().Values;
			bool isSs = self.Domain.GetRecord(1046).IsQualityGreaterOrEqual(5);
			foreach (var configG in configs)
			{
				var config = configG as GodRegionShopConfig;
				switch (config.MLockType)
				{
					case 2:
						if (isSs)
						{
							old.Add(RadixHelper.UID(config.Id),
								new DData("num", config.Limit, "item", config.GetFirstBonus().ClassId));
						}
						break;
					default:
						old.Add(RadixHelper.UID(config.Id),
							new DData("num", config.Limit, "item", config.GetFirstBonus().ClassId));
						break;
				}
			}

			self.ShopItems = old;
		}
		public static void RefreshShop(this DiceShop self)
		{
			DData old = self.ShopItems ?? new DData();
			old.Clear();
			ICollection<PlayShopConfig> configs = self.GetGoodsCategory().Values;
			int battleChapter = self.Domain.Profile.BattleChapter;
			bool isSs = self.Domain.GetRecord(1046).IsQualityGreaterOrEqual(5);
			bool isSl = self.Domain.IsSlotUnlock(201);
			foreach (var configG in configs)
			{
				var config = configG as DiceShopConfig;
				bool iCan = false;
				// Uses the same chapter, record and slot gates as the mystical shop, but lists
				// every config that passes instead of drawing at random.
				switch (config.MLockType)
				{
					case 1:
						iCan = battleChapter >= config.MLockValue;
						break;
					case 2:
						iCan = isSs;
						break;
					case 3:
						iCan = isSl;
						break;
					default:
						iCan = true;
						break;
				}

				if (iCan)
				{
					old.Add(RadixHelper.UID(config.Id),
						new DData("num", config.Limit, "item", config.BonusId1));
				}
			}
			self.ShopItems = old;
		}

		public static void RefreshShop(this EmblemShop self)
		{
			self.ShopItems = new DData();
			ICollection<PlayShopConfig> configs = EmblemShopConfigCategory.Instance.Values;
			Dictionary<int, List<EmblemShopConfig>> cats = new Dictionary<int, List<EmblemShopConfig>>();
			// Draws 4 goods from group 0 and 2 from group 1. Unlike the mystical shop, none of
			// them is marked vip.
			Dictionary<int, int> criteria = new Dictionary<int, int>() { { 0, 4 }, { 1, 2 } };
			int battleChapter =self.Domain.Profile.BattleChapter;
			bool isSs = self.Domain.GetRecord(1046).IsQualityGreaterOrEqual(5);
			bool isSl = self.Domain.IsSlotUnlock(201);
			foreach (var configG in configs)
			{
				var config = configG as EmblemShopConfig;
				if (!cats.ContainsKey(config.Group))
				{
					cats.Add(config.Group, new List<EmblemShopConfig>());
				}

				switch (config.MLockType)
				{
					case 1:
						if (battleChapter >= config.MLockValue)
						{
							cats[config.Group].Add(config);
						}

						break;
					case 2:
						if (isSs)
						{
							cats[config.Group].Add(config);
						}

						break;
					case 3:
						if (isSl)
						{
							cats[config.Group].Add(config);
						}

						break;
					default:
						cats[config.Group].Add(config);
						break;
				}
			}

			List<EmblemShopConfig> vips = new List<EmblemShopConfig>();
			foreach (var item in cats)
			{
				// vips is reused as the per-group pick list and cleared for each group. Goods
				// already picked get weight 0, so the next draw cannot repeat them.
				vips.Clear();
				for (int i = 0; i < criteria[item.Key]; i++)
				{
					List<int> weights = new List<int>();
					foreach (var citem in item.Value)
					{
						if (vips.Contains(citem)) weights.Add(0);
						else weights.Add(citem.Weight);
					}

					var idx = RandomX.I.Select(weights);
					// An index outside the group's list is skipped without a redraw, so a group
					// can end up with fewer goods than its criteria count.
					if (item.Value.Count > idx && idx >= 0)
					{
						var itemConfig = item.Value[idx];
						if (!vips.Contains(itemConfig)) vips.Add(itemConfig);
					}
				}

				foreach (var config in vips)
				{
					self.ShopItems.Add(RadixHelper.UID(config.Id),
						new DData("num", config.Limit, "item", config.BonusId1));
				}
			}

			self.ShopItems = self.ShopItems;
		}

		
		public static void RefreshShop(this PlayShop self)
		{
			// Used for any shop type without its own overload. It lists every good in the shop's
			// category at its Limit, with the first bonus's ClassId as the item, and applies no
			// lock rules.
			DData old = self.ShopItems ?? new DData();
			old.Clear();
			ICollection<PlayShopConfig> configs = self.GetGoodsCategory().Values;
			foreach (var config in configs)
			{
				old.Add(RadixHelper.UID(config.Id),
					new DData("num", config.Limit, "item", config.GetFirstBonus().ClassId));
			}

			self.ShopItems = old;
		}
	}

}
