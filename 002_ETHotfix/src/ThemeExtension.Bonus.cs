using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 主题的领奖、购买与档位VIP（同 ActivityExtension 的对应方法）
	/// </summary>
	public static partial class ThemeExtension
	{
		public static string GetUnfinishError(this Theme self, int no)
		{
			return "Activity_NotFinish";
		}

		/// <summary>
		/// 主题的升级购买即VIP，重复购买报 Activity_RepeatVip（同活动 ActivityPromotio）
		/// </summary>
		public static string GetRepeatChargeError(this Theme self)
		{
			return "Activity_RepeatVip";
		}

		/// <summary>
		/// 商品已售罄：限购 -1 不限；只卖一次的以领取标记记已售，其余按购买数（同 ActivityExtension.IsSellout）
		/// </summary>
		public static bool IsSellout(this Theme self, int no)
		{
			int upper = self.GetShopLimit(no);
			if (upper == -1)
			{
				return false;
			}
			if (self.IsSellOnce())
			{
				return Theme.BonusFlag.Check(self, no);
			}
			return self.ProgFragValue.Get(self, no) >= upper;
		}

		public static bool IsFreeBonused(this Theme self, int no)
		{
			return Theme.FreeBonusFlag.Check(self, no);
		}

		public static bool IsAllVipBonused(this Theme self)
		{
			int max = self.GetMaxNo();
			return Theme.VipBonusFlag.TotalTrue(self, max) >= max;
		}

		/// <summary>
		/// Nothing of the theme claimed yet (no tier's bonus nor VIP bonus).
		/// </summary>
		public static bool DidNotJoin(this Theme self)
		{
			int max = self.GetMaxNo();
			return Theme.BonusFlag.TotalTrue(self, max) == 0 && Theme.VipBonusFlag.TotalTrue(self, max) == 0;
		}

		public static bool HasBonus(this Theme self, int no)
		{
			return !self.IsBonused(no) && self.IsFinish(no);
		}

		/// <summary>
		/// 充值成功后领取的不带免费的礼包（同 ActivityExtension.GetUpgradeBonus）
		/// </summary>
		public static List<BonusInfo> GetUpgradeBonus(this Theme self)
		{
			BonusInfos results = BonusInfos.Create();
			foreach (var config in self.GetConfigs())
			{
				if (!config.Value.IsFree())
				{
					self.SetBonused(config.Value.No);
					results.Add(config.Value.GetBonusInfos());
				}
			}
			return results.Export();
		}

		#region 档位VIP（GroupVip / BuyGroupVip 按组号记位，同 ConsumeLevelVip）

		public static bool IsGroupVip(this Theme self, int group)
		{
			return self.GroupVip.CheckBit(group);
		}

		public static void SetGroupVip(this Theme self, int group, bool flag = true)
		{
			int value = self.GroupVip;
			value.SetBit(group, flag);
			self.GroupVip = value;
		}

		public static void SetBuyGroupVip(this Theme self, int group, bool flag = true)
		{
			int value = self.BuyGroupVip;
			value.SetBit(group, flag);
			self.BuyGroupVip = value;
		}

		/// <summary>
		/// 某组某级的VIP领奖标记号。Guessed from the callers: group * 100 + level (levels stay under 100).
		/// </summary>
		public static int GetLevelVipNo(this Theme self, int group, int level)
		{
			return group * 100 + level;
		}

		#endregion
	}
}
