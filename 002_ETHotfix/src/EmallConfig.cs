/*
 * Describes one shop item and decides, for a given role, whether the item shows, whether its
 * purchase limit is reached, and how its purchase count moves. Every limit check reads a counter
 * picked by Type: the role's daily, weekly, monthly or lifetime record, or the theme's record when
 * Theme is positive and the type has no period. Record adds one to that same counter and Refund
 * subtracts one, so a purchase path pairs Record with a completed buy and Refund with undoing it.
 * Prices are kept in cents: PriceCents is derived from Price at initialization, and GetPriceCents
 * can override it per currency. The static helpers return the localized title and bodies for emall
 * order mails.
 */
using System;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Type takes one of the constants below; TypeNormal and any unlisted value have no per-period
    /// counter, so with Theme set they are counted on the theme instead, and without Theme a
    /// positive Limit has no effect.
    /// </summary>
    public class EmallConfig : AServerBonusConfig
    {
        // 不限次数
        public const int TypeNormal = 0;
        // 每日
        public const int TypeDaily = 1;
        // 每周
        public const int TypeWeekly = 2;
        // 每月
        public const int TypeMonthly = 3;
        // 终身
        public const int TypeForever = 4;
        /// <summary>
        /// Resolved once during type initialization, so it keeps the text from the localization
        /// available at that moment; GetExpiredTitle returns this cached string.
        /// </summary>
        public static readonly string Mail_EmallTitle = Mail.Localize("Mail_EmallTitle");
        public const string GiftType = "emall";

        /// <summary>
        /// 人民币价格的整型化存储
        /// </summary>
        public int PriceCents { get;protected set; }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Converts whole units to cents after the base initialization step, e.g. Price 6 gives
            // PriceCents 600; in unchecked arithmetic a Price above about 21 million would wrap.
            PriceCents = Price * 100;
        }

        /// <summary>
        /// Looks for a config field named by the currency code itself, e.g. "USD", and returns it
        /// unchanged, so that field must already be in cents; a null or empty currency, or a field
        /// value of zero or below, falls back to PriceCents.
        /// </summary>
        public int GetPriceCents(string currency)
        {
            if(!string.IsNullOrEmpty(currency))
            {
                int price = QueryInt(currency);
                if (price > 0)
                    return price;
            }
            return PriceCents;
        }

        /// <summary>
        /// Each check can only hide the item, in this order: disabled flag, lifetime charge
        /// requirement, weekday window, theme presence and theme cap, then the per-period counter.
        /// With Theme set and Limit positive, both the theme counter and the Type counter must be
        /// below Limit for the item to show.
        /// </summary>
        public bool IsVisible(Role role)
        {
            if (Disable)
                return false;
            // Require is compared with the role's real charged total, e.g. Require 100 hides the
            // item at RealCharged 99 and shows it at 100.
            if(Require > 0 && role.Charge.RealCharged < Require)
            {
                return false;
            }
            // WeekDays holds day numbers as GetDayOfWeek reports them; a null or empty array means
            // the item is not restricted by weekday.
            if(WeekDays != null && WeekDays.Length > 0)
            {
                int wd = DateMgr.Game.GetDayOfWeek();
                if (Array.IndexOf(WeekDays, wd) < 0)
                {
                    return false;
                }
            }
            if(Theme > 0)
            {
                var theme = role.GetTheme(Theme);
                // A theme-bound item is hidden whenever the role lacks that theme, even when Limit
                // is 0.
                if (theme == null)
                    return false;
                // The theme cap is checked for every Type here, unlike IsLimit, which reads the
                // theme only for types without a period.
                if(Limit > 0 && theme.GetEmall(Id) >= Limit)
                {
                    return false;
                }
            }
            if(Limit > 0)
            {
                switch (Type)
                {
                    case TypeDaily:
                    {
                        if (role.Daily.GetEmall(Id) >= Limit)
                            return false;
                    } break;
                    case TypeWeekly:
                    {
                        if (role.Weekly.GetEmall(Id) >= Limit)
                            return false;
                    } break;
                    case TypeMonthly:
                    {
                        if (role.Monthly.GetEmall(Id) >= Limit)
                            return false;
                    } break;
                    case TypeForever:
                    {
                        if (role.SerProfile.GetEmall(Id) >= Limit)
                            return false;
                    }break;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads exactly one counter and reports true when it has reached Limit, e.g. Limit 3 with
        /// a daily count of 3 gives true. For a type without a period and no Theme, buyTimes stays
        /// 0, so the item is never limited; Limit 0 or below also always gives false.
        /// </summary>
        public bool IsLimit(Role role)
        {
            if (Limit > 0)
            {
                int buyTimes = 0;
                switch (Type)
                {
                    case TypeDaily:
                    {
                        buyTimes = role.Daily.GetEmall(Id);
                    } break;
                    case TypeWeekly:
                    {
                        buyTimes = role.Weekly.GetEmall(Id);
                    } break;
                    case TypeMonthly:
                    {
                        buyTimes = role.Monthly.GetEmall(Id);
                    } break;
                    case TypeForever:
                    {
                        buyTimes = role.SerProfile.GetEmall(Id);
                    }break;
                    default:
                    {
                        if (Theme > 0)
                        {
                            // Starts at Limit so that a role lacking the theme reports the item as
                            // sold out.
                            buyTimes = Limit;
                            var theme = role.GetTheme(Theme);
                            if (theme != null)
                            {
                                buyTimes = theme.GetEmall(Id);
                            }
                        }
                    } break;
                }
                if (buyTimes >= Limit)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Adds one to the same counter IsLimit reads, so the two stay consistent; nothing is
        /// counted when Limit is 0 or below, and a missing theme is skipped without error.
        /// </summary>
        public void Record(Role role)
        {
            if(Limit > 0)
            {
                switch (Type)
                {
                    case TypeDaily:
                        {
                            role.Daily.AddEmall(Id, 1);
                        }
                        break;
                    case TypeWeekly:
                        {
                            role.Weekly.AddEmall(Id, 1);
                        }
                        break;
                    case TypeMonthly:
                        {
                            role.Monthly.AddEmall(Id, 1);
                        }
                        break;
                    case TypeForever:
                        {
                            role.SerProfile.AddEmall(Id, 1);
                        }
                        break;
                    default:
                    {
                        if(Theme > 0)
                        {
                            var theme = role.GetTheme(Theme);
                            theme?.AddEmall(Id, 1);
                        }
                    } break;
                }
            }
        }

        /// <summary>
        /// Subtracts one from the counter Record chose, using the same Limit, Type and Theme tests;
        /// if those values change between a Record and its Refund, a different counter or none is
        /// touched.
        /// </summary>
        public void Refund(Role role)
        {
            if (Limit > 0)
            {
                switch (Type)
                {
                    case TypeDaily:
                    {
                        role.Daily.SubEmall(Id, 1);
                    }
                    break;
                    case TypeWeekly:
                    {
                        role.Weekly.SubEmall(Id, 1);
                    }
                    break;
                    case TypeMonthly:
                    {
                        role.Monthly.SubEmall(Id, 1);
                    }
                    break;
                    case TypeForever:
                    {
                        role.SerProfile.SubEmall(Id, 1);
                    }
                    break;
                    default:
                    {
                        if (Theme > 0)
                        {
                            var theme = role.GetTheme(Theme);
                            theme?.SubEmall(Id, 1);
                        }
                    }
                    break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetExpiredTitle()
        {
            return Mail_EmallTitle;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetExpiredContent(string orderId, string name)
        {
            // Formats the expired-order body with the order id and item name as arguments.
            return Mail.Localize("Mail_EmallExpiredContent", orderId, name);
        }

        /// <summary>
        /// 之前订单是用标题和内容的字符串为key
        /// 为了优化性能，改用固定的两个标题和内容
        /// 需要用到这两个函数获取特殊的标题和内容
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetExpiredContent(string name)
        {
            return Mail.Localize("Mail_EmallContent", name);
        }

        public virtual string ProductId
        {
            get;
            protected set;
        }

        /// <summary>
        /// 充值券直接转为充值积分，非空白糖
        /// </summary>
        public virtual bool IsVoucher
        {
            get;
            protected set;
        }

        /// <summary>
        /// 禁用
        /// </summary>
        public virtual bool Disable
        {
            get;
            protected set;
        }

        /// <summary>
        /// 限购类型 参见常量
        /// </summary>
        public virtual int Type
        {
            get;
            protected set;
        }

        /// <summary>
        /// 限购次数
        /// </summary>
        public virtual int Limit
        {
            get;
            protected set;
        }

        /// <summary>
        /// 数组长度大于0此礼包只在特定天数激活 设0仅自动范围 1~7为往日至本日
        /// </summary>
        public virtual int[] WeekDays
        {
            get;
            protected set;
        }

        /// <summary>
        /// 前置累充要求
        /// </summary>
        public virtual int Require
        {
            get;
            protected set;
        }

        /// <summary>
        /// 人民币价格
        /// </summary>
        public virtual int Price
        {
            get;
            protected set;
        }

        /// <summary>
        /// 充值券价格
        /// </summary>
        public virtual int Voucher
        {
            get;
            protected set;
        }

        /// <summary>
        /// 购买名 出现在提示框和订单里 不拼前面“购买：”
        /// </summary>
        public virtual string Name
        {
            get;
            protected set;
        }

        /// <summary>
        /// 为了避免重新设计邮件系统 
        /// 直接让标题和内容硬编码 两个文本分别是
        /// 钻石管家已为您自动开启超值在线礼包
        /// 请在邮箱中查看并领取专属礼包吧！
        /// 这样做是因为只有这两个文字是通用的 其余都在下面的附件组成显示
        /// </summary>
        public virtual string Title
        {
            get;
            protected set;
        }
        public virtual string Content
        {
            get;
            protected set;
        }

        /// <summary>
        /// 主题：大于0时Limit及其他限购属性不再描述玩家自身的限购上限 改为主题限购上限 值为主题id
        /// </summary>
        public virtual int Theme
        {
            get;
            protected set;
        }

        /// <summary>
        /// 跨服购买时传递给充值服务器的充值积分
        /// 如果未配置此项，就是礼包的原价
        /// 对于一些不同充值服务器间含价格区间的礼包
        /// 可用此字段来保证支付金额的准确性
        /// </summary>
        /// <returns></returns>
        public int GetVoucher()
        {
            // Falls back to the price in whole units, e.g. Voucher 0 and Price 30 returns 30;
            // unlike GetPriceCents the result is not in cents.
            if (Voucher > 0)
                return Voucher;
            return Price;
        }
    }
}
