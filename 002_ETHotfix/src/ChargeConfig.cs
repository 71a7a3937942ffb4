/*
 * Describes one purchasable charge product read from a config row, with the pricing and reward
 * rules around it. Every public property getter calls Initialize, which on its first run copies
 * each column into the m_ fields through the setters and then defers to base.Initialize.
 * OnInitialized then sets PriceCents from Price and fixes the display currency to TWD. Price
 * lookups check the row for a column named after a currency code and otherwise fall back to Price.
 * VIP experience is Price times PerVipExp, granted or withheld by VER flags, the player's voucher
 * balance and whether a receipt is a fake pay. Static helpers convert product ids to and from the
 * store-prefixed form, format cent amounts per currency and build localized charge mails.
 */
using ETModel;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;

namespace ETHotfix
{
	public class ChargeConfig: ETModel.IConfig
	{
		public const int DiamondType = 1;

		public const int CardType = 2;

		public const int GiftType = 3;

		public const int VoucherType = 4;

		public const int VipNoMonthCard = 1;

		public const int VipNoSeasonCard = 2;

		public const int MonthCardDay = 30;

		public const int SeasonCardDay = 30;

		public const int VipCardRenewLimit = 10;

		public const int ExploreCardMonthDay = 30;

		public const int ExploreCardWeekDay = 14;

		public const int PerVipExp = 10;

		public const int WeekCardDay = 7;

		public const int WeekCardSpan = 518400;

		public const int ChargeDayLimit = 12;

		public const int Cents = 100;

		public const string CNY_CT = "CNY";

		public const string CNY_CODE = "￥";

		public const string USD_CT = "USD";

		public const string USD_CODE = "$";

		public const string TWD_CT = "TWD";

		public const string TWD_CODE = "NT$";

		public const string HKD_CT = "HKD";

		public const string HKD_CODE = "HK$";

		public const string SGD_CT = "SGD";

		public const string SGD_CODE = "S$";

		public const string MYR_CT = "MYR";

		public const string MYR_CODE = "RM";

		public const string KR_CT = "KRW";

		public const string KR_CODE = "원";

		public const string JPY_CT = "JPY";

		public const string JPY_CODE = "¥";

		public const string MonthCard = "m_card";

		public const string SeasonCard = "s_card";

		public const string PermanentCard = "p_card";

		/// <summary>
		/// This is a mutable static rather than a const, and both ToRemoteProduct and
		/// ToLocalProduct read it at call time, so changing it shifts both directions at once.
		/// </summary>
		public static string PRODUCT_PREFIX = "com.example.app_";

		public static readonly string Mail_ChargeTitle = Mail.Localize("Mail_ChargeTitle");

		public static readonly string Mail_ChargeExpiredTitle = Mail.Localize("Mail_ChargeExpiredTitle");

		public static readonly string Mail_ChargeRepeatTitle = Mail.Localize("Mail_ChargeRepeatTitle");

		protected string m_ProductId;

		protected string m_KO;

		protected string m_QQ2;

		protected bool m_Disable;

		protected int m_Type;

		protected int m_Price;

		protected int m_TWD;

		protected int m_HKD;

		protected int m_KRW;

		protected int m_JPY;

		protected int m_Score;

		protected int m_Amount;

		protected float[] m_Multiple;

		protected int m_Item;

		protected string m_Name;

		protected string m_Desc;

		/// <summary>
		/// Prepends the current prefix, so "m_card" becomes "com.example.app_m_card".
		/// </summary>
		public static string ToRemoteProduct(string localProduct)
		{
			return PRODUCT_PREFIX + localProduct;
		}

		/// <summary>
		/// Reverses ToRemoteProduct by stripping the prefix with an ordinal, culture-free match.
		/// The input comes back untouched when the prefix is empty or the id lacks it, so ids that
		/// never had the prefix pass through.
		/// </summary>
		public static string ToLocalProduct(string remoteProduct)
		{
			if (string.IsNullOrEmpty(PRODUCT_PREFIX))
			{
				return remoteProduct;
			}
			if (!remoteProduct.StartsWith(PRODUCT_PREFIX, StringComparison.Ordinal))
			{
				return remoteProduct;
			}
			return remoteProduct.Substring(PRODUCT_PREFIX.Length);
		}

		/// <summary>
		/// Turns a cent amount into a display string keyed by the currency codes held in the *_CT
		/// constants. For example ("HKD", 1250) gives "HK$12.5", because double.ToString drops
		/// trailing zeros. An unknown currency gets the bare number, and the decimal separator
		/// follows the current culture.
		/// </summary>
		public static string ToLocalShowPrice(string currency, int priceCents)
		{
			// Dividing as double keeps the fractional part, so 199 cents becomes 1.99 rather than
			// 1.
			double num = 1.0 * (double)priceCents / 100.0;
			string result;
			switch (currency)
			{
			case "CNY":
				result = "￥" + num.ToString();
				break;
			case "USD":
				result = "$" + num.ToString();
				break;
			case "TWD":
				result = "NT$" + num.ToString();
				break;
			case "HKD":
				result = "HK$" + num.ToString();
				break;
			case "SGD":
				result = "S$" + num.ToString();
				break;
			case "MYR":
				result = "RM" + num.ToString();
				break;
			case "KRW":
				// Won is shown as a grouped whole number with the symbol after it: 1234500 cents
				// gives 12345, printed as "12,345원" under a culture that groups with commas.
				result = num.ToString("N0") + "원";
				break;
			case "JPY":
				result = "¥" + num.ToString();
				break;
			default:
				result = num.ToString();
				break;
			}
			return result;
		}

		public bool IsFree => Price == 0;

        public string LocalShowPrice { get; protected set; }

        public string Currency { get; protected set; }

        public int PriceCents { get; protected set; }

        /// <summary>
        /// Price 6 gives 60, the same number GetVipExp(Price) returns while PerVipExp is 10.
        /// </summary>
        public int GetPriceValue()
        {
			return Price * 10;//不能调用GetPriceCents，因为可能跨服配置出现问题
		}

		/// <summary>
		/// PriceCents is 100 times the base Price, so Price 30 gives 3000. Currency and
		/// LocalShowPrice come from the TWD column, so TWD 150 shows "NT$150". The CNY, KRW and JPY
		/// sync methods are not called here.
		/// </summary>
		protected override void OnInitialized()
        {
			base.OnInitialized();
            PriceCents = 100 * Price;
            SyncLocalToTWD();
        }

        /// <summary>
        /// Unlike the other sync methods, this one shows the base Price rather than a per-currency
        /// column.
        /// </summary>
        protected void SyncLocalToCNY()
        {
            Currency = CNY_CT;
            LocalShowPrice = "￥" + Price;
        }

        protected void SyncLocalToTWD()
        {

            Currency = TWD_CT;
            LocalShowPrice = TWD_CODE + TWD;
        }

        protected void SyncLocalToKRW()
        {
            Currency = KR_CT;
            LocalShowPrice = KRW.ToString("N0") + "원";
        }

        protected void SyncLocalToJPY()
        {
            Currency = JPY_CT;
            LocalShowPrice = "¥" + JPY;
        }

		/// <summary>
		/// The voucher value is the product's price in the given currency, taken from GetPrice.
		/// </summary>
		public int GetVoucher(string currency)
        {
			return GetPrice(currency);
		}

		/// <summary>
		/// Uses Currency, which OnInitialized sets to TWD, so this reads the TWD column when the
		/// row has one.
		/// </summary>
		public int GetVoucher()
		{
			return GetPrice(Currency);
		}

		/// <summary>
		/// Looks for a row column named exactly as the currency code, such as "TWD", "HKD", "KRW"
		/// or "JPY", and returns its integer value. A code with no such column, such as "USD",
		/// falls back to Price.
		/// </summary>
		public int GetPrice(string currency)
		{
			if (this.DB.ContainsKey(currency))
			{
				return this.DB.QueryInt(currency, 0);
			}
			return Price;
		}

		/// <summary>
		/// Uses the same lookup as GetPrice, scaled by Cents: a TWD column of 150 gives 15000, and
		/// a missing column gives PriceCents, which is 100 times Price.
		/// </summary>
		public int GetPriceCents(string currency)
        {
			if (this.DB.ContainsKey(currency))
            {
				return this.DB.QueryInt(currency, 0) * Cents;
            }
			return PriceCents;
		}

		/// <summary>
		/// Writes the backing fields directly. If this runs before the first Initialize, that later
		/// Initialize puts the table's name and description back, so call it only on an initialized
		/// config.
		/// </summary>
		public void SyncRemote(string currency, string showPrice, string name, string desc)
		{
			m_Name = name;
			m_Desc = desc;
		}

		/// <summary>
		/// Picks the multiplier for the given purchase count and clamps anything past the end to
		/// the last entry: with [1, 2, 3], times 5 uses 3. With no table, the multiplier is 1.
		/// </summary>
		public float GetMultiple(int times)
		{
			float[] multiple = Multiple;
			if (multiple == null || multiple.Length == 0)
			{
				return 1f;
			}
			if (times >= multiple.Length)
			{
				times = multiple.Length - 1;
			}
			return multiple[times];
		}

		/// <summary>
		/// The product is truncated toward zero: Amount 7 with multiplier 1.5 gives 10.5 and
		/// returns 10.
		/// </summary>
		public int GetAmount(int times)
		{
			float @float = GetMultiple(times) * (float)Amount;
			return (int)@float;
		}

		/// <summary>
		/// This also truncates: percent 0.25 of Amount 10 gives 2.
		/// </summary>
		public int GetAmount(float percent)
		{
			return (int)(percent * (float)Amount);
		}

		//获得额外奖励(剔除代币特殊标记以外，额外奖励里不算钻石)
		public void GetExtraBonus(Player player, List<BonusInfo> list)
		{
			// Skips zero or negative amounts, so a free product adds no entry.
			void AddItem(List<BonusInfo> bi, int classId, int amount)
			{
				if (amount > 0)
					bi.Add(BonusInfo.Build(classId, amount, 0));
			}

			// Players flagged IsInReviewHide receive no extra bonus at all.
			if (player.IsInReviewHide)
				return;


			// Adds VIP experience under class id 1019 when the product is the voucher type, when
			// VER.UseVoucherAsCash is on, or when the player's voucher balance is below this
			// product's voucher price. Price 30 gives 300.
			if (Type == ChargeConfig.VoucherType || VER.UseVoucherAsCash || player.Charge.Voucher < GetVoucher(Currency))
				AddItem(list, 1019, GetBonusVipExp());
		}

		/// <summary>
		/// Unlike the List overload, this one has no voucher-balance check, and a fake payment gets
		/// nothing unless VER.UseVoucherAsCash is on.
		/// </summary>
		public void GetExtraBonus(Player player, RewardInfos infos, bool isFake)
		{
			void AddItem(RewardInfos list, int classId, int amount)
			{
				if (amount > 0)
					list.Add(classId, amount);
			}

			if (player.IsInReviewHide)
				return;

			if (isFake && !VER.UseVoucherAsCash)
				return;

			AddItem(infos, 1019, GetBonusVipExp());

		}

		/// <summary>
		/// VER.UseChargedScore switches the score between VIP experience and the voucher price in
		/// Currency.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public int GetChargedScore()
		{
			if(VER.UseChargedScore)
				return GetBonusVipExp();
			return GetVoucher();
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public int GetBonusVipExp()
		{
			return GetVipExp(Price);
		}

		/// <summary>
		/// Uses the same gate as GetExtraBonus(Player, List): it returns Price times PerVipExp when
		/// the gate passes and 0 otherwise.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public int GetBonusVipExp(Role role)
		{
			if (Type == ChargeConfig.VoucherType || VER.UseVoucherAsCash || role.Charge.Voucher < GetVoucher(Currency))
				return GetVipExp(Price);
			return 0;
		}

		/// <summary>
		/// Fake-pay receipts earn nothing unless VER.UseVoucherAsCash is on.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public int GetBonusVipExp(in PayReceipt receipt)
        {
			if (receipt.IsFakePay && !VER.UseVoucherAsCash)
				return 0;
			return GetVipExp(Price);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static int GetVipExp(int price)
		{
			return price * PerVipExp;
		}

		/// <summary>
		/// This 64-bit overload handles prices above int.MaxValue / 10, where multiplying by 10
		/// would overflow the int version.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static long GetVipExp(long price)
		{
			return price * PerVipExp;
		}

		/// <summary>
		/// Titles come from static fields localized once when the type is initialized. The content
		/// helpers below localize on every call, taking the order id and product name as arguments.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static string GetMailTitle()
		{
			return Mail_ChargeTitle;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static string GetMailContent(string orderId, string name)
		{
			return Mail.Localize("Mail_ChargeContent", orderId, name);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static string GetYMTotalMailContent(int cond)
		{
			return Mail.Localize("Mail_TChargeContent", cond);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static string GetYMDailyMailContent(int cond)
		{
			return Mail.Localize("Mail_DChargeContent", cond);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static string GetExpiredTitle()
		{
			return Mail_ChargeExpiredTitle;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static string GetExpiredContent(string orderId, string name)
		{
			return Mail.Localize("Mail_ChargeExpiredContent", orderId, name);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static string GetRepeatTitle()
		{
			return Mail_ChargeRepeatTitle;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static string GetRepeatContent(string orderId, string name)
		{
			return Mail.Localize("Mail_ChargeRepeatContent", orderId, name);
		}

		/// <summary>
		/// Every property follows this shape. The getter runs Initialize, so reading any one field
		/// loads the whole row, and the protected setter writes the backing field without
		/// triggering a load.
		/// </summary>
		public string ProductId
		{
			get
			{
				Initialize();
				return m_ProductId;
			}
			protected set
			{
				m_ProductId = value;
			}
		}
		public string KO
		{
			get
			{
				Initialize();
				return m_KO;
			}
			protected set
			{
				m_KO = value;
			}
		}
		public string QQ2
		{
			get
			{
				Initialize();
				return m_QQ2;
			}
			protected set
			{
				m_QQ2 = value;
			}
		}
		public bool Disable
		{
			get
			{
				Initialize();
				return m_Disable;
			}
			protected set
			{
				m_Disable = value;
			}
		}
		public int Type
		{
			get
			{
				Initialize();
				return m_Type;
			}
			protected set
			{
				m_Type = value;
			}
		}
		public int Price
		{
			get
			{
				Initialize();
				return m_Price;
			}
			protected set
			{
				m_Price = value;
			}
		}
		public int TWD
		{
			get
			{
				Initialize();
				return m_TWD;
			}
			protected set
			{
				m_TWD = value;
			}
		}
		public int HKD
		{
			get
			{
				Initialize();
				return m_HKD;
			}
			protected set
			{
				m_HKD = value;
			}
		}
		public int KRW
		{
			get
			{
				Initialize();
				return m_KRW;
			}
			protected set
			{
				m_KRW = value;
			}
		}
		public int JPY
		{
			get
			{
				Initialize();
				return m_JPY;
			}
			protected set
			{
				m_JPY = value;
			}
		}
		public int Score
		{
			get
			{
				Initialize();
				return m_Score;
			}
			protected set
			{
				m_Score = value;
			}
		}
		public int Amount
		{
			get
			{
				Initialize();
				return m_Amount;
			}
			protected set
			{
				m_Amount = value;
			}
		}
		public float[] Multiple
		{
			get
			{
				Initialize();
				return m_Multiple;
			}
			protected set
			{
				m_Multiple = value;
			}
		}
		public int Item
		{
			get
			{
				Initialize();
				return m_Item;
			}
			protected set
			{
				m_Item = value;
			}
		}
		public string Name
		{
			get
			{
				Initialize();
				return m_Name;
			}
			protected set
			{
				m_Name = value;
			}
		}
		public string Desc
		{
			get
			{
				Initialize();
				return m_Desc;
			}
			protected set
			{
				m_Desc = value;
			}
		}

		/// <summary>
		/// Clears the inherited m_HasBonus flag before any loading.
		/// </summary>
		public ChargeConfig()
		{
			m_HasBonus = false;
		}

		/// <summary>
		/// Returns false without reloading once m_Initialized is set. Otherwise the assignments go
		/// through the setters, which don't call Initialize, so there is no recursion; the result
		/// is whatever base.Initialize returns.
		/// </summary>
		public override bool Initialize()
		{
			if(m_Initialized)
				return false;
			ProductId = base.QueryString("ProductId");
			KO = base.QueryString("KO");
			QQ2 = base.QueryString("QQ2");
			Disable = base.QueryBoolean("Disable");
			Type = base.QueryInt("Type");
			Price = base.QueryInt("Price");
			TWD = base.QueryInt("TWD");
			HKD = base.QueryInt("HKD");
			KRW = base.QueryInt("KRW");
			JPY = base.QueryInt("JPY");
			Score = base.QueryInt("Score");
			Amount = base.QueryInt("Amount");
			Multiple = base.QueryFloatArrayS("Multiple");
			Item = base.QueryInt("Item");
			Name = base.QueryString("Name");
			Desc = base.QueryString("Desc");
			return base.Initialize();
		}
	}
}
