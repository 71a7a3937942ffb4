using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the activity tables.
	/// </summary>
	public partial class ActivityConfigCategory : ACategory<ActivityConfig>
	{
	}

	/// <summary>
	/// The base of the activity rows; a row class overrides the columns its table holds.
	/// </summary>
	public class ActivityConfig : IConfig
	{
		public virtual int No { get; protected set; }
		/// <summary>
		/// 所属的轮（多轮的活动表按轮分行）
		/// </summary>
		public virtual int Loops { get; protected set; }
		public virtual int Sort { get; protected set; }
		public virtual int Reset { get; protected set; }
		public virtual int Cond { get; protected set; }
		public virtual string Name { get; protected set; }
		public virtual string Icon { get; protected set; }
		public virtual string Product { get; protected set; }
		public virtual int Price { get; protected set; }
		public virtual string VipCheck { get; protected set; }
		public virtual int VipCond { get; protected set; }
		public virtual int VipPrice { get; protected set; }
		// 第二个商品号、价格的支付道具（0为钻石）
		public virtual string Product2 { get; protected set; }
		public virtual int CostItem { get; protected set; }
		public virtual bool Disabled { get; protected set; }
		public virtual ActivityAdsKind Kind { get; protected set; }
		public virtual bool IsBroadcast { get; protected set; }
		public virtual int ItemId { get; protected set; }
		public virtual int Num { get; protected set; }
		public virtual long Score { get; protected set; }
		public virtual int TeamType { get; protected set; }
		// 档位的解锁条件（编号同主题的 CondType，见 ActivityUnlock），同 ThemeConfig
		public virtual int UnlockType { get; protected set; }
		public virtual int UnlockValue { get; protected set; }

		public List<BonusInfo> BonusInfos => GetBonusInfos();

		/// <summary>
		/// Bought with a store product (real money).
		/// </summary>
		public bool IsCharge => !string.IsNullOrEmpty(Product);

		/// <summary>
		/// Neither a store product nor a price.
		/// </summary>
		public bool IsFree()
		{
			return !IsCharge && Price <= 0;
		}

		public bool IsUnlock(Role role)
		{
			return ActivityUnlock.IsUnlock(role, UnlockType, UnlockValue);
		}

		/// <summary>
		/// 第二个商品号的售卖期内（见 ConfigBonusExtension.IsInSale）
		/// </summary>
		public bool IsInSale()
		{
			return ConfigBonusExtension.IsInSale(this);
		}
	}
}
