/*
 * Extension methods on the charge component that take a paid, voucher-funded or free purchase from
 * request to delivery and record it on the role's spending counters. Request handlers check the
 * purchase with CheckBuy, register or verify the order with OrderComponent, build a PayReceipt and
 * pass it to GiveGoods. GiveGoods routes by gift type ("emall" stores, then activity, theme or
 * gift pack) or by product id (month card, season card, diamonds, items). When a receipt ships via
 * mail, the goods go into a charge mail: Consume later applies card time and spending records,
 * while CMD_P2G_STORE_REFUND deletes an unclaimed mail and calls Refund. All of them read and
 * write the role's Charge, Daily, Weekly and Monthly counters through singleton components.
 */
#define ENABLE_DASYSTEM

using System;
using System.Collections.Generic;
using ETModel;

#pragma warning disable IDE0059 // Unnecessary assignment of a value

namespace ETHotfix
{
    public static partial class ChargeComponentSystem
    {
        #region Emall 新方式, giftType = emall
        /// <summary>
        /// Looks up the store named by receipt.Store and hands the receipt to its BonusMall. An
        /// unknown store is only logged, so nothing is granted and the caller sees no error.
        /// GiveGoods calls this before any ChargeConfig lookup, so emall receipts need no product
        /// config.
        /// </summary>
        public static void BonusEmall(this ETModel.ChargeComponent self, Role role, in PayReceipt receipt)
        {
            var store = SingleComponent<StoreComponent>.Instance.Get(receipt.Store);
            if (store == null)
            {
                Log.Error($"Can't find emall store of {receipt.Store}");
                return;
            }
            store.BonusMall(role, receipt);
        }
        /// <summary>
        /// Mail-consume counterpart of BonusEmall, reached from Consume for "emall" receipts; the
        /// same store lookup is used, and an unknown store is likewise only logged.
        /// </summary>
        public static void ConsumeEmall(this ETModel.ChargeComponent self, Role role, in PayReceipt receipt)
        {
            var store = SingleComponent<StoreComponent>.Instance.Get(receipt.Store);
            if (store == null)
            {
                Log.Error($"Can't find emall store of {receipt.Store}");
                return;
            }
            store.ConsumeMall(role, receipt);
        }

        /// <summary>
        /// Refund counterpart of BonusEmall, reached from Refund for "emall" receipts; it delegates
        /// to the store's RefundMall.
        /// </summary>
        public static void RefundEmall(this ETModel.ChargeComponent self, Role role, in PayReceipt receipt)
        {
            var store = SingleComponent<StoreComponent>.Instance.Get(receipt.Store);
            if (store == null)
            {
                Log.Error($"Can't find emall store of {receipt.Store}");
                return;
            }
            store.RefundMall(role, receipt);
        }

        /// <summary>
        /// Lists the emall products a role may buy from one store. The player is fetched or loaded
        /// from the "role" query value via RadixHelper.UID. A missing store, a store not available
        /// to this role and a null product list all answer with the same Charge_BadStore error; on
        /// success the products are returned under "list".
        /// </summary>
        public static async ETTask<DData> CMD_P2G_EMALL_CHECK_CHARGE(this ETModel.ChargeComponent self, DData args)
        {
            var player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(RadixHelper.UID(args.QueryString("role")));
            if (player == null)
            {
                return ResponseUtil.CommonError("User_Player_Not_Found");
            }

            var role = player.Role;

            var store = SingleComponent<StoreComponent>.Instance.Get(args.QueryString("store"));
            if (store == null || !store.CheckAvailable(role))
            {
                return ResponseUtil.CommonError("Charge_BadStore");
            }
            var products = store.GetMallProducts(role, args);
            if (products == null)
            {
                return ResponseUtil.CommonError("Charge_BadStore");
            }
            return new DData("list", products);
        }

        /// <summary>
        /// Runs the same player and store checks as CMD_P2G_EMALL_CHECK_CHARGE, then lets the store
        /// register the order and returns its response unchanged.
        /// </summary>
        public static async ETTask<DData> CMD_P2G_EMALL_BUILD_ORDER(this ETModel.ChargeComponent self, DData args)
        {
            var player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(RadixHelper.UID(args.QueryString("role")));
            if (player == null)
            {
                return ResponseUtil.CommonError("User_Player_Not_Found");
            }

            var role = player.Role;

            var store = SingleComponent<StoreComponent>.Instance.Get(args.QueryString("store"));
            if (store == null || !store.CheckAvailable(role))
            {
                return ResponseUtil.CommonError("Charge_BadStore");
            }
            var r = await store.RegisterMall(role, args);
            return r;
        }

        /// <summary>
        /// Sends emall reward configs, listed in "items", to the role named in the request, at most
        /// once per reward id.
        /// </summary>
        public static async ETTask<DData> CMD_C2G_REQUEST_REWARD(this ETModel.ChargeComponent self, DData args)
        {
            var id = args.QueryString("id");
            if (string.IsNullOrEmpty(id))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            var role = args.QueryString("role");
            // SetHashIfNotExists on the "Emall" hash, keyed by id with the role as value, works as
            // a once-only guard. The first request for an id stores it and goes on; any later
            // request with the same id gets Charge_Emall_Repeat, whichever role sends it. The
            // guard is written before any item is checked, so an id is used up even when every
            // listed item is invalid.
            var hsKey = Redis.COMMON.SetHashIfNotExistsAsync("Emall", id, role);
            var ok = await hsKey;
            if (!ok)
            {
                return ResponseUtil.CommonError("Charge_Emall_Repeat");
            }
            var items = args.QueryStringArray("items", false);

            // Unknown or disabled reward configs are logged and skipped while the remaining items
            // are still sent. The reply is Success even if nothing was sent.
            foreach (var key in items)
            {
                var cfg = EmallRewardConfigCategory.Instance.GetConfig(key);
                if (cfg == null || cfg.Disable)
                {
                    Log.Error($"[Emall(reward)] 无效的奖励 {key}");
                    continue;
                }
                cfg.Send(role);
            }
            return ResponseUtil.Success;
        }
        #endregion Emall

        public static void Awake(this ETModel.ChargeComponent self)
        {

        }

        /// <summary>
        /// Central grant path. CHARGE_FINISH_ORDER, CMD_CHARGE_BY_VOUCHER and free products in
        /// CMD_CHARGE_BUILD_ORDER all reach it. The receipt is passed by ref because the activity
        /// and theme Charge calls take it by ref. Steps in order: emall short-circuit, product
        /// config lookup, business routing, then fake-pay and spending records.
        /// </summary>
        public static void GiveGoods(this ETModel.ChargeComponent self, Role role, ref PayReceipt receipt)
        {
            var giftType = receipt.GiftType;
            if (giftType == "emall")
            {
                self.BonusEmall(role, receipt);
                return;
            }
            var productId = receipt.Product;
            var config = ChargeConfigCategory.Instance.GetProduct(productId);
            if (config == null)
            {
                Log.Error($"Can't find product data of {productId}");
                return;
            }
            var giftId = receipt.GiftId;
            // The log source is built from the same gift-type lookup chain, so grant logs carry
            // the activity, theme or gift pack name rather than the raw type.
            var logFrom = BuildLogFrom(productId, giftType, giftId);
            // 判断业务
            if (!string.IsNullOrEmpty(giftType))
            {
                // 活动
                var actId = ActivitiesConfigCategory.Instance.GetIDByGiftType(giftType);
                // Lookup priority is activity, then theme, then gift pack, and the first non-zero
                // id wins. A gift type that matches none of the three grants nothing, but
                // execution still reaches the recording steps below.
                if (actId != 0)
                {
                    // 一般充值（按配置直接发奖）
                    ActivityComponentSystem.Charge(SingleComponent<ActivityComponent>.Instance, role, actId, config, ref receipt, logFrom);
                }
                else
                {
                    // 主题
                    var thmId = ThemesConfigCategory.Instance.GetIDByGiftType(giftType);
                    if (thmId != 0)
                    {
                        // 一般充值（按配置直接发奖）
                        ThemeComponentSystem.Charge(SingleComponent<ThemeComponent>.Instance, role, thmId, config, ref receipt, logFrom);
                    }
                    else
                    {
                        // 礼包
                        var packId = GiftPacksConfigCategory.Instance.GetIDByGiftType(giftType);
                        if (packId != 0)
                        {
                            // 计费点活动类礼包
                            GiftPackComponentSystem.Charge(SingleComponent<GiftPackComponent>.Instance, role, packId, config, receipt, logFrom);
                        }
                    }
                }
            }
            else
            {
                // Without a gift type, the product id picks the path. The two card ids have their
                // own handlers; any other product with config.Type 1 is a diamond purchase, and
                // every other type (voucher-type included) goes through BonusItemCharge.
                switch (productId)
                {
                    // 月卡
                    case "m_card":
                        BonusMonthCard(role, config, receipt, logFrom);
                        break;
                    // 赛季月卡
                    case "s_card":
                        BonusSeasonCard(role, config, receipt, logFrom);
                        break;
                    default:
                        if (config.Type == 1)
                        {
                            // 钻石
                            BonusCommonCharge(role, config, receipt, logFrom);
                        }
                        else
                        {
                            // 现金
                            BonusItemCharge(role, config, receipt, logFrom);
                        }
                        break;
                }
            }

            // For voucher-funded purchases the product's voucher value is added to FakeCharged.
            // For example, a fake-pay receipt for a product whose GetVoucher returns 60 raises
            // FakeCharged by 60.
            var vocher = config.GetVoucher();
            if (receipt.IsFakePay && vocher > 0)
            {
                role.Charge.FakeCharged += vocher;
            }
            // Mailed shipments skip spending records here; Consume writes them once the mail is
            // used. Voucher-type products go straight to RecordRealCharged with mode 3. Other
            // products go to RecordCharged, with the voucher value as the real price.
            if (!receipt.ShipViaMail)
            {
                if (config.Type == ChargeConfig.VoucherType)
                {
                    RecordRealCharged(self, role, config.Price, vocher, 3, 1);
                }
                else
                {
                    RecordCharged(self, role, config.Price, vocher, isFakePay: receipt.IsFakePay, magicType: receipt.HideMagic ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// Applies the deferred half of a mailed shipment: card time plus spending records. Unlike
        /// GiveGoods, it has no gift pack branch, and diamond or item products only get records
        /// here. Mode 2 keeps RecordRealCharged from granting adventure exp, which the mailed
        /// attachments from MailBonusItem and BonusCommonCharge carry when GetBonusVipExp is above
        /// zero.
        /// </summary>
        public static void Consume(this ETModel.ChargeComponent self, Role role, in PayReceipt receipt)
        {
            var giftType = receipt.GiftType;
            if (giftType == "emall")
            {
                self.ConsumeEmall(role, receipt);
                return;
            }
            var productId = receipt.Product;
            var config = ChargeConfigCategory.Instance.GetProduct(productId);
            if (config == null)
            {
                Log.Error($"Can't find product data of {productId}");
                return;
            }
            // 判断业务
            if (!string.IsNullOrEmpty(giftType))
            {
                // 活动
                var actId = ActivitiesConfigCategory.Instance.GetIDByGiftType(giftType);
                if (actId != 0)
                {
                    // 一般充值（按配置直接发奖）
                    ActivityComponentSystem.Consume(SingleComponent<ActivityComponent>.Instance, role, actId, receipt);
                }
                else
                {
                    // 主题
                    var thmId = ThemesConfigCategory.Instance.GetIDByGiftType(giftType);
                    if (thmId != 0)
                    {
                        // 一般充值（按配置直接发奖）
                        ThemeComponentSystem.Consume(SingleComponent<ThemeComponent>.Instance, role, thmId, receipt);
                    }
                }
            }
            else
            {
                switch (productId)
                {
                    // 月卡
                    case "m_card":
                        // Passing true also clears the vip-buy flag that BonusMonthCard set when
                        // mailing, so CheckBuy accepts another month card afterwards.
                        ConsumeMonthCard(role, true);
                        break;
                    // 赛季月卡
                    case "s_card":
                        ConsumeSeasonCard(role, true);
                        break;
                }
            }
            if (config.Type == ChargeConfig.VoucherType)
            {
                RecordRealCharged(self, role, config.Price, config.GetVoucher(), 2, 1);
            }
            else
            {
                RecordCharged(self, role, config.Price, config.GetVoucher(), isFakePay: false, mode: 2);
            }
        }

        /// <summary>
        /// Undoes purchase counters and flags only; the spending totals written by RecordCharged
        /// and RecordRealCharged are not reversed here. Gift-pack gift types, unmatched gift types
        /// and non-diamond products fall through with no action.
        /// </summary>
        public static void Refund(this ETModel.ChargeComponent self, Role role, in PayReceipt receipt)
        {
            var giftType = receipt.GiftType;
            if (giftType == "emall")
            {
                self.RefundEmall(role, receipt);
                return;
            }
            var productId = receipt.Product;
            var config = ChargeConfigCategory.Instance.GetProduct(productId);
            if (config == null)
            {
                Log.Error($"Can't find product data of {productId}");
                return;
            }
            if (!string.IsNullOrEmpty(giftType))
            {
                var actId = ActivitiesConfigCategory.Instance.GetIDByGiftType(giftType);
                if (actId != 0)
                {
                    ActivityComponentSystem.Refund(SingleComponent<ActivityComponent>.Instance, role, actId, receipt);
                    return;
                }
                var thmId = ThemesConfigCategory.Instance.GetIDByGiftType(giftType);
                if (thmId != 0)
                {
                    ThemeComponentSystem.Refund(SingleComponent<ThemeComponent>.Instance, role, thmId, receipt);
                    return;
                }
            }
            else
            {
                // Card refunds lower the buy counter and clear the vip-buy flag; the card deadline
                // set by a consumed card is left as it is.
                switch (productId)
                {
                    // 月卡
                    case "m_card":
                        RefundMonthCard(role);
                        return;
                    // 赛季月卡
                    case "s_card":
                        RefundSeasonCard(role);
                        return;
                    default:
                        if (config.Type == 1)
                        {
                            // 钻石
                            RefundCommonCharge(role, config);
                            return;
                        }
                        break;
                }
            }
        }

        #region 月卡
        private static void RecordMonthCard(Role role)
        {
            role.Charge.MonthCardBuyTimes++;
        }

        /// <summary>
        /// Lowers the month card buy count and clears vip-buy flag 1, which lifts the
        /// Activity_RepeatMail block in CheckBuy.
        /// </summary>
        private static void RefundMonthCard(Role role)
        {
            role.Charge.MonthCardBuyTimes--;
            role.Charge.SetVipBuy(1, false);
        }

        /// <summary>
        /// Extends from the current deadline while a card is active, otherwise from the start of
        /// today. 86400L * 30 is 2,592,000 seconds (30 days) computed in long arithmetic; an active
        /// card ending at D moves to D + 2,592,000. The shipByMail flag only decides whether
        /// vip-buy flag 1 is cleared.
        /// </summary>
        private static void ConsumeMonthCard(Role role, bool shipByMail = false)
        {
            var begin = role.IsInMonthCard() ? role.Charge.MonthCardDeadLine : DateMgr.Game.GetDayStartTime();
            var end = begin + 86400L * 30;
            role.Charge.MonthCardDeadLine = end;
            if (shipByMail)
            {
                role.Charge.SetVipBuy(1, false);
            }
        }

        /// <summary>
        /// The buy count is raised on both paths. A mailed card only attaches items and sets
        /// vip-buy flag 1, and stays pending until Consume applies its time. A direct card applies
        /// time and items immediately.
        /// </summary>
        private static void BonusMonthCard(Role role, ChargeConfig config, in PayReceipt receipt, string logFrom)
        {
            RecordMonthCard(role);
            if (receipt.ShipViaMail)
            {
                MailBonusItem(role, config, receipt, logFrom);
                role.Charge.SetVipBuy(1, true);
            }
            else
            {
                ConsumeMonthCard(role);
                GiveBonusItem(role, config, logFrom);
            }
        }
        #endregion

        #region 赛季月卡
        /// <summary>
        /// Season card counterpart of RecordMonthCard, using SeasonCardBuyTimes.
        /// </summary>
        private static void RecordSeasonCard(Role role)
        {
            role.Charge.SeasonCardBuyTimes++;
        }

        /// <summary>
        /// Lowers the season card buy count and clears vip-buy flag 2, the flag CheckBuy tests for
        /// "s_card".
        /// </summary>
        private static void RefundSeasonCard(Role role)
        {
            role.Charge.SeasonCardBuyTimes--;
            role.Charge.SetVipBuy(2, false);
        }

        /// <summary>
        /// Same deadline rule as ConsumeMonthCard: 30 days added to the active season card
        /// deadline, or to today's start when none is active.
        /// </summary>
        private static void ConsumeSeasonCard(Role role, bool shipByMail = false)
        {
            var begin = role.IsInSeasonCard() ? role.Charge.SeasonCardDeadLine : DateMgr.Game.GetDayStartTime();
            var end = begin + 86400L * 30;
            role.Charge.SeasonCardDeadLine = end;
            if (shipByMail)
            {
                role.Charge.SetVipBuy(2, false);
            }
        }

        /// <summary>
        /// Same split as BonusMonthCard, with vip-buy flag 2 marking a mailed season card that has
        /// not been consumed yet.
        /// </summary>
        private static void BonusSeasonCard(Role role, ChargeConfig config, in PayReceipt receipt, string logFrom)
        {
            RecordSeasonCard(role);
            if (receipt.ShipViaMail)
            {
                MailBonusItem(role, config, receipt, logFrom);
                role.Charge.SetVipBuy(2, true);
            }
            else
            {
                ConsumeSeasonCard(role);
                GiveBonusItem(role, config, logFrom);
            }
        }
        #endregion

        #region 钻石
        /// <summary>
        /// Returns the count from before the increment, so the first purchase of a product passes 0
        /// to GetAmount. With a stored count of 0, the count becomes 1 and 0 is returned.
        /// </summary>
        private static int RecordCommonCharge(Role role, ChargeConfig config)
        {
            var times = role.Charge.GetFirstChargedTimesNew(config.Id);
            role.Charge.SetFirstChargedTimesNew(config.Id, times + 1);
            return times;
        }

        /// <summary>
        /// Clamps at zero, so refunding a product that has no recorded purchase leaves the count at
        /// 0.
        /// </summary>
        private static void RefundCommonCharge(Role role, ChargeConfig config)
        {
            var times = role.Charge.GetFirstChargedTimesNew(config.Id);
            role.Charge.SetFirstChargedTimesNew(config.Id, Math.Max(0, times - 1));
        }

        /// <summary>
        /// Grants the base Amount plus a bonus equal to GetAmount(chargedTimes) minus Amount. If
        /// Amount is 60 and GetAmount(0) returns 120, a first purchase yields 60 plus 60 bonus
        /// diamonds.
        /// </summary>
        private static void BonusCommonCharge(Role role, ChargeConfig config, in PayReceipt receipt, string logFrom)
        {
            var chargedTimes = RecordCommonCharge(role, config);
            if (receipt.ShipViaMail)
            {
                var value1 = config.Amount;
                var value2 = config.GetAmount(chargedTimes) - config.Amount;
                // Capacity 3 fits the optional adventure exp entry plus the two diamond entries;
                // the bonus entry is only added when it is positive.
                var bonusInfos = new List<DData>(3);
                var vipExp = config.GetBonusVipExp(receipt);
                if (vipExp > 0)
                {
                    bonusInfos.Add(BonusInfo.Export((int)NumericType.AdventureExp, vipExp));
                }
                bonusInfos.Add(BonusInfo.Export((int)NumericType.Diamond, value1));
                if (value2 > 0)
                {
                    bonusInfos.Add(BonusInfo.Export((int)NumericType.Diamond, value2));
                }
                SendChargeFinish(role);
                MailComponentSystem.Post(
                    Mail.Personal.Create(ChargeConfig.GetMailTitle(), ChargeConfig.GetMailContent(receipt.OrderId, config.Name), null).SetAttach(bonusInfos, logFrom).SetCharge(receipt.ToMail()), role.Guid
                );
            }
            else
            {
                // The direct path adds no adventure exp here. GiveGoods then calls RecordCharged
                // in mode 0, and for real payments RecordRealCharged grants the exp from the
                // price. The bonus call runs even when value2 is zero.
                role.AddDiamond(config.Amount, logFrom);
                var value2 = config.GetAmount(chargedTimes) - config.Amount;
                role.AddDiamond(value2, logFrom, 3);
            }
        }
        #endregion 钻石

        #region 现金
        /// <summary>
        /// Items and voucher-type products: mailed as an attachment list or granted right away,
        /// depending on the receipt.
        /// </summary>
        private static void BonusItemCharge(Role role, ChargeConfig config, in PayReceipt receipt, string logFrom)
        {
            if (receipt.ShipViaMail)
            {
                MailBonusItem(role, config, receipt, logFrom);
            }
            else
            {
                GiveBonusItem(role, config, logFrom);
            }
        }

        /// <summary>
        /// The list is pre-sized as 1 when Amount is positive, plus 1 for adventure exp, plus the
        /// count of extra items. Entries go in that order: exp, main currency, extras. Voucher-type
        /// products attach AppleVoucher and all others attach Diamond.
        /// </summary>
        private static void MailBonusItem(Role role, ChargeConfig config, in PayReceipt receipt, string logFrom)
        {
            var len = config.Amount > 0 ? 1 : 0;
            var vipExp = config.GetBonusVipExp(receipt);
            var others = ChargeItemConfigCategory.Instance.Get(config.Item);
            var numType = config.Type == ChargeConfig.VoucherType ? (int)NumericType.AppleVoucher : (int)NumericType.Diamond;
            if (vipExp > 0)
            {
                len++;
            }
            if (others != null)
            {
                len += others.GetBonusInfos().Count;
            }
            var bonusInfos = new List<DData>(len);
            if (vipExp > 0)
            {
                bonusInfos.Add(BonusInfo.Export((int)NumericType.AdventureExp, vipExp));
            }
            if (config.Amount > 0)
            {
                bonusInfos.Add(BonusInfo.Export(numType, config.Amount));
            }
            if (others != null)
            {
                bonusInfos.AddRange(others.GetBonusList());
            }
            SendChargeFinish(role);
            MailComponentSystem.Post(
                Mail.Personal.Create(ChargeConfig.GetMailTitle(), ChargeConfig.GetMailContent(receipt.OrderId, config.Name), null).SetAttach(bonusInfos, logFrom).SetCharge(receipt.ToMail()), role.Guid
            );
        }

        /// <summary>
        /// Immediate counterpart of MailBonusItem without the exp entry. Voucher-type products
        /// credit vouchers and others diamonds, only when Amount is positive; extra items come from
        /// the ChargeItemConfig named by config.Item.
        /// </summary>
        private static void GiveBonusItem(Role role, ChargeConfig config, string logFrom)
        {
            var value = config.Amount;
            if (value > 0)
            {
                if (config.Type == ChargeConfig.VoucherType)
                {
                    role.AddVoucher(value, logFrom);
                }
                else
                {
                    role.AddDiamond(value, logFrom);
                }
            }
            var others = ChargeItemConfigCategory.Instance.Get(config.Item);
            if (others != null)
            {
                role.GiveBonus(others.GetBonusInfos(), logFrom);
            }
        }
        #endregion 现金

        #region 通用配置内的奖励
        /// <summary>
        /// Every charge mail carries receipt.ToMail(), so Consume and CMD_P2G_STORE_REFUND can
        /// later rebuild the receipt with PayReceipt.FromMail and match it by order id or bill
        /// number.
        /// </summary>
        public static void SendBonus(this ETModel.ChargeComponent self, Role role, in PayReceipt receipt, IList<DData> rewards, string name, string logFrom)
        {
            SendChargeFinish(role);
            MailComponentSystem.Post(
                Mail.Personal.Create(ChargeConfig.GetMailTitle(), ChargeConfig.GetMailContent(receipt.OrderId, name), null).SetAttach(rewards, logFrom).SetCharge(receipt.ToMail()), role.Guid
            );
        }

        /// <summary>
        /// Pushes the Charge_Finish message to the role's player; each charge-mail path calls this
        /// just before posting.
        /// </summary>
        public static void SendChargeFinish(this Role self)
        {
            self.Player.Option(2, null, nameof(I18NKeys.Charge_Finish));
        }

        public static void SendBonus(this ETModel.ChargeComponent self, Role role, ChargeConfig config, in PayReceipt receipt, IList<BonusInfo> bonusInfos, string name, string logFrom)
        {
            var vipExp = config.GetBonusVipExp(receipt);
            // Puts an adventure exp entry in front of the bonus list only when GetBonusVipExp is
            // above zero.
            var rewards = vipExp <= 0 ? BonusInfo.Export(bonusInfos) : BonusInfo.Export((int)NumericType.AdventureExp, vipExp, bonusInfos);
            self.SendBonus(role, receipt, rewards, name, logFrom);
        }

        /// <summary>
        /// Handles a paid purchase that cannot be delivered as normal; products with a Price of 0
        /// get nothing. A mailed receipt gets an expired notice mail that carries the charge data
        /// but no attachments. A direct receipt gets the product's voucher value back plus a repeat
        /// notice mail, and gets nothing when that value is 0.
        /// </summary>
        public static void ProcessRebuy(this ETModel.ChargeComponent self, Role role, ChargeConfig config, in PayReceipt receipt, string name, string logFrom)
        {
            if (config.Price > 0)
            {
                if (receipt.ShipViaMail)
                {
                    SendChargeFinish(role);
                    MailComponentSystem.Post(
                        Mail.Personal.Create(ChargeConfig.GetExpiredTitle(), ChargeConfig.GetExpiredContent(receipt.OrderId, name)).SetCharge(receipt.ToMail()), role.Guid
                    );
                }
                else
                {
                    var voucher = config.GetVoucher();
                    if (voucher > 0)
                    {
                        role.AddVoucher(voucher, logFrom);
                        role.Player.Notice(nameof(I18NKeys.Charge_Finish));
                        MailComponentSystem.Post(
                            Mail.Personal.Create(ChargeConfig.GetRepeatTitle(), ChargeConfig.GetRepeatContent(receipt.OrderId, name)).SetCharge(receipt.ToMail()), role.Guid
                        );
                    }
                }
            }
        }

        // 常规充值记录（购买钻石或现金）
        public static void RecordCharged(this ETModel.ChargeComponent self, Role role, int price, int realPrice, bool isFakePay = false, int mode = 0, int magicType = 0)
        {
            // A price of zero or less records nothing, not even the event. The price feeds the
            // daily, weekly, monthly and total counters, while realPrice only feeds the
            // game-charge counters. oldTotal is read before the increment because
            // RefreshHeroBoostCharge compares against the earlier total. Any mode other than 1
            // adds GiftScore here; mode 1 leaves it to RecordRealCharged.
            if (price > 0)
            {
                role.Daily.Charge += price;
                role.Daily.GameCharge += realPrice;
                role.Weekly.Charge += price;
                role.Monthly.Charge += price;
                var oldTotal = role.Charge.TotalCharged;
                role.Charge.TotalCharged += price;
                role.Charge.TotalGameCharged += realPrice;
                if (mode != 1)
                {
                    role.Charge.GiftScore += price;
                    role.Charge.GiftPopup = 0;
                }
                role.AddRelicProg(price);
                // 资费Buff
                role.RefreshChargeBuff();
                // 次日礼包
                role.RefreshDailyChargeBuff2(price);
                // 月卡抽奖
                role.AddDiamondMonthlyCard(price);
                // 英雄周期增强
                role.RefreshHeroBoostCharge(oldTotal);
                // 打点统计
                if (!isFakePay)
                {
                    // Real payments go on to RecordRealCharged. Fake payments only earn adventure
                    // exp, and only when VER.UseVoucherAsCash is on.
                    RecordRealCharged(self, role, price, realPrice, mode, magicType);
                }
                else if (VER.UseVoucherAsCash)
                {
                    role.AddAdventureExp(ChargeConfig.GetVipExp(price), "充值", magicType);
                }
                // Event 10002 is published with the role and price for every recorded charge, real
                // or fake.
                Game.EventSystem.Publish(10002, role, price);
            }
        }
        // 现金充值打点
        public static void RecordRealCharged(this ETModel.ChargeComponent self, Role role, int price, int realPrice, int mode = 0, int magicType = 0)
        {
            // Called from RecordCharged for real payments, and directly for voucher-type products
            // (mode 3 on direct grant, mode 2 on mail consume). Mode 1 adds GiftScore and resets
            // GiftPopup; modes 0 and 3 grant adventure exp from the price; mode 2 does neither.
            role.Daily.RealCharge += realPrice;
            role.Charge.RealCharged += realPrice;
            role.Charge.TotalTimes++;
            role.Charge.LastChargeTime = (long)DateMgr.Local.Now;
            if (mode == 1)
            {
                role.Charge.GiftScore += price;
                role.Charge.GiftPopup = 0;
            }
            if (mode == 0 || mode == 3)
            {
                role.AddAdventureExp(ChargeConfig.GetVipExp(price), "充值", magicType);
            }
            Game.EventSystem.Publish(10009, role, price);
            // The charge counts as the first when RealCharged, after the addition, equals this
            // realPrice, meaning the earlier total was 0. For example, 0 + 30 = 30 gives true,
            // while 30 + 30 = 60 gives false. A realPrice of 0 on a zero total also gives true.
            var firstEvt = role.Charge.RealCharged == realPrice;
            DA.SetCharge(role, firstEvt);
        }
        #endregion 充值

        /// <summary>
        /// When the global first-charge version is newer than the role's, the per-product counts
        /// used by RecordCommonCharge are cleared. Raising the version therefore brings back
        /// first-purchase bonuses on each role's next call.
        /// </summary>
        public static void UpdateFirstChargeVersion(this ETModel.ChargeComponent self, Role role)
        {
            if (role.Charge.FirstChargeVersion < GameWorld.I.Misc.FirstChargeVersion)
            {
                role.Charge.FirstChargeVersion = GameWorld.I.Misc.FirstChargeVersion;
                role.Charge.ResetFirstChargedNew();
            }
        }

        /// <summary>
        /// Uses the same activity, theme, gift pack priority as GiveGoods and returns the matching
        /// config's Name. An unmatched gift type is returned as is, and without a gift type the
        /// product id picks a fixed label.
        /// </summary>
        private static string BuildLogFrom(string productId, string giftType, int giftId)
        {
            if (!string.IsNullOrEmpty(giftType))
            {
                var actId = ActivitiesConfigCategory.Instance.GetIDByGiftType(giftType);
                if (actId != 0)
                {
                    var actCfg = ActivitiesConfigCategory.Instance.Get(actId);
                    return actCfg.Name;
                }
                var thmId = ThemesConfigCategory.Instance.GetIDByGiftType(giftType);
                if (thmId != 0)
                {
                    var thmCfg = ThemesConfigCategory.Instance.Get(thmId);
                    return thmCfg.Name;
                }
                var packId = GiftPacksConfigCategory.Instance.GetIDByGiftType(giftType);
                if (packId != 0)
                {
                    var packCfg = GiftPacksConfigCategory.Instance.Get(packId);
                    return packCfg.Name;
                }
                return giftType;
            }
            switch (productId)
            {
                // 月卡
                case "m_card":
                    return "月卡";
                // 赛季月卡
                case "s_card":
                    return "超级月卡";
                default:
                    return "充值";
            }
        }

        /// <summary>
        /// Pushes message 507 with the role's pending orders, and only when OrderComponent returns
        /// some.
        /// </summary>
        public static void NotifyNewOrder(this ETModel.ChargeComponent self, string guid)
        {
            var arg = SingleComponent<OrderComponent>.Instance.GetNewOrders(guid);
            if (arg != null)
            {
                SingleComponent<PlayerComponent>.Instance.Send(guid, 507, arg);
            }
        }

        /// <summary>
        /// Marks an order as paid by hand, with pay mode "manual", currency "CNY" and amount 0,
        /// then pushes the pending orders to the client if that succeeded.
        /// </summary>
        public static async ETTask<bool> RepayOrder(this ETModel.ChargeComponent self, string guid, string billNo, string orderId)
        {
            var ok = await SingleComponent<OrderComponent>.Instance.Notify(guid, billNo, orderId, "manual", "CNY", 0);
            if (ok)
            {
                self.NotifyNewOrder(guid);
            }
            return ok;
        }
        #region 充值返利

        /// <summary>
        /// Fire-and-forget wrapper; the caller does not wait for the rebate to finish.
        /// </summary>
        public static void TryRebate(this ETModel.ChargeComponent self, Role role)
        {
            RebateAsync(self, role).Coroutine();
        }

        /// <summary>
        /// Skips roles already rebated, accounts with no rebate config and server groups that
        /// RebateConfig does not support. A failed command 5005 leaves IsRebated unset, so a later
        /// call tries again. Any successful reply sets IsRebated, even when "succ" is false, but
        /// the rebate mail and log are only sent when "succ" is true.
        /// </summary>
        public static async ETTask RebateAsync(this ETModel.ChargeComponent self, Role role)
        {
            if (role.SerProfile.IsRebated)
            {
                return;
            }
            var cfg = RebateConfigCategory.Instance.GetConfig(role.SerProfile.Account);
            if (cfg == null)
            {
                return;
            }
            var dist = GameServerConfigCategory.Instance.GetDist(role.SerProfile.DistId);
            if (dist == null || !RebateConfig.IsDistSupport(dist.Group, dist.GroupNo))
            {
                return;
            }
            var args = new DData("role", role.Guid, "id", cfg.Id);
            var result = await InnerCommand.Send(AppType.AllServer, 5005, args);
            if (!ErrType.IsSuccess(result))
            {
                Log.Error($"RebateAsync fail with error: {ErrType.GetErrorDesc(result)}");
            }
            else
            {
                role.SerProfile.IsRebated = true;
                if (result.QueryBoolean("succ"))
                {
                    LogUtil.LogRebate(role, cfg.Id);
                    MailComponentSystem.Post(Mail.Personal.Create("返利发放", "感谢指挥官参与游戏的先行测试，以下是正式服返利奖励：").SetAttach(cfg.GetBonusInfos(), "返利", false), role.Guid);
                }
            }
        }

        #endregion

        /// <summary>
        /// 邮件消费
        /// </summary>
        public static void Consume(this ETModel.ChargeComponent self, Role role, DData args)
        {
            // Rebuilds the receipt from the mail's charge data, applies it through the
            // receipt-based Consume, then reports the consumption.
            var receipt = PayReceipt.FromMail(args);
            self.Consume(role, receipt);
            self.NotifyConsumed(role, receipt);
        }

        public static void NotifyConsumed(this ETModel.ChargeComponent self, Role role, in PayReceipt receipt)
        {
            // Only runs when VER.SupportRefund is on, the same switch that makes
            // CHARGE_FINISH_ORDER ship via mail; it runs fire-and-forget.
            if (VER.SupportRefund)
            {
                NotifyConsumedAsync(role, receipt.BillNo, receipt.OrderId).Coroutine();
            }
        }

        /// <summary>
        /// Reports the bill number with command 5006. A failure is only tracked through
        /// Log_ChargeOper with code 502 and is not retried.
        /// </summary>
        private static async ETVoid NotifyConsumedAsync(Role role, string billNo, string orderId)
        {
            var args = new DData("billNo", billNo);
            var result = await InnerCommand.Send(AppType.AllServer, 5006, args);
            if (!ErrType.IsSuccess(result))
            {
                Log_ChargeOper.Track(role, 502, billNo, orderId, ErrType.GetErrorDesc(result));
            }
        }

        // 使用代金券过渡购买
        public static async ETTask<DData> CMD_CHARGE_BY_VOUCHER(this ETModel.ChargeComponent self, Role role, DData args)
        {
            // Order of steps: voucher support, product config, refusal of voucher-type products,
            // then CheckBuyByVoucher, which also checks the balance. Vouchers are deducted before
            // GiveGoods runs. The receipt has IsFakePay set and ShipViaMail unset, so goods are
            // granted at once and RecordCharged treats the spend as fake.
            if (!App.SupportVoucher)
            {
                return ResponseUtil.CommonError("Charge_BadMethod");
            }
            // 前端传入参数
            var productId = args.QueryString("p");
            var payType = args.QueryString("t");
            var giftId = args.QueryInt("i");
            var currency = args.QueryString("c");
            var logName = args.QueryString("n");
            // 可信订单信息
            var config = ChargeConfigCategory.Instance.GetProduct(productId);
            if (config == null)
            {
                return ResponseUtil.CommonError("Charge_BadProduct");
            }
            if (config.Type == ChargeConfig.VoucherType)
            {
                return ResponseUtil.CommonError("Charge_BadMethod");
            }
            // 检查开关
            var retCode = self.CheckBuyByVoucher(role, currency, productId, payType, giftId);
            if (retCode != null)
            {
                return ResponseUtil.CommonError(retCode);
            }
            var priceCents = config.GetPriceCents(currency);
            var order = BuildFakeOrder(currency, priceCents, productId, payType, giftId);
            // The deduction uses the currency-specific voucher price, and BuildLogFrom gives it
            // the same log source the grant will use.
            role.UseVoucher(config.GetVoucher(currency), BuildLogFrom(productId, payType, giftId));
            // 发放物品
            var receipt = new PayReceipt() { Product = productId, GiftType = payType, GiftId = giftId, IsFakePay = true };
            // The gift type and id come straight from the request, so CheckBuyByVoucher above is
            // the only gate on them.
            self.GiveGoods(role, ref receipt);
            // 埋点打点
            if (VER.EnableChargeRecord)
            {
                Api.LogRecord.Send("p26", role.Guid, "", currency, priceCents, payType, giftId, logName);
            }
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        private static DData BuildFakeOrder(string currency, int priceCents, string product, string giftType, int giftId)
        {
            var res = new DData(5);
            res.Set("payc", currency);
            res.Set("paid", priceCents);
            res.Set("product", product);
            res.Set("giftt", giftType);
            res.Set("gifti", giftId);
            return res;
        }

        /// <summary>
        /// Free products are granted at once as fake pay and answered with "free". With vouchers
        /// supported, no "d" flag, and a product that is not voucher-type, a sufficient balance
        /// answers "voucher" instead of registering an order. An insufficient balance is an error
        /// only in beta mode; otherwise the request goes on to a real order.
        /// </summary>
        public static async ETTask<DData> CMD_CHARGE_BUILD_ORDER(this ETModel.ChargeComponent self, Role role, DData args)
        {
            // 前端传入参数
            var store = args.QueryString("s");
            var productId = args.QueryString("p");
            var payType = args.QueryString("t");
            var giftId = args.QueryInt("i");
            var currency = args.QueryString("c");
            var freebie = args.QueryBoolean("d");
            var logName = args.QueryString("n");
            // 可信订单信息
            var config = ChargeConfigCategory.Instance.GetProduct(productId);
            if (config == null)
            {
                return ResponseUtil.CommonError("Charge_BadProduct");
            }
            // 检查开关
            var retCode = self.CheckBuy(role, productId, payType, giftId);
            if (retCode != null)
            {
                return ResponseUtil.CommonError(retCode);
            }
            // 订单生成
            PayReceipt receipt;
            if (config.IsFree)
            {
                receipt = new PayReceipt() { Product = productId, GiftType = payType, GiftId = giftId, IsFakePay = true };
                self.GiveGoods(role, ref receipt);
                return new DData("free", true);
            }
            if (App.SupportVoucher && !freebie && config.Type != ChargeConfig.VoucherType)
            {
                if (role.CheckVoucher(config.GetVoucher(currency)))
                {
                    return new DData("voucher", true);
                }
                else if (App.Options.IsBetaMode)
                {
                    return ResponseUtil.CommonError("NotEnough_Voucher");
                }
            }
            // Charging switched off, or a user with AppId 1999, gets NotOpen before any order is
            // registered.
            if (!VER.EnableCharge || role.Player.User.AppId == 1999)
            {
                return ResponseUtil.CommonError("NotOpen");
            }
            var r = await SingleComponent<OrderComponent>.Instance.Register(role, store, currency, config, payType, giftId, logName);
            return r;
        }

        /// <summary>
        /// Only an order that OrderComponent verifies for this role and bill number is delivered; a
        /// missing bill number or a failed check gets an error with an empty key. The receipt is
        /// rebuilt from the stored order fields. ShipViaMail follows VER.SupportRefund, so with
        /// refunds enabled the goods arrive as a charge mail that CMD_P2G_STORE_REFUND can still
        /// withdraw.
        /// </summary>
        public static async ETTask<DData> CHARGE_FINISH_ORDER(this ETModel.ChargeComponent self, Role role, DData args)
        {
            var billNo = args.QueryString("billNo");
            if (!string.IsNullOrEmpty(billNo))
            {
                var order = await SingleComponent<OrderComponent>.Instance.Verify(role, billNo);
                if (order != null)
                {
                    // 订单验证通过后发放物品
                    var receipt = new PayReceipt()
                    {
                        Store = order.QueryString("store"),
                        Product = order.QueryString("product"),
                        GiftType = order.QueryString("giftt"),
                        GiftId = order.QueryInt("gifti"),
                        OrderId = order.QueryString("orderId"),
                        BillNo = billNo,
                        IsFakePay = false,
                        ShipViaMail = VER.SupportRefund,
                    };
                    self.GiveGoods(role, ref receipt);
                    return ResponseUtil.Success;
                }
            }
            return ResponseUtil.CommonError(string.Empty);
        }

        /// <summary>
        /// Returns the pending orders, or plain Success when there are none.
        /// </summary>
        public static async ETTask<DData> CHARGE_QUERY_ORDERS(this ETModel.ChargeComponent self, Role role, DData args)
        {
            var data = SingleComponent<OrderComponent>.Instance.GetNewOrders(role.Guid);
            await ETTask.CompletedTask;
            return data == null ? ResponseUtil.Success : data;
        }

        /// <summary>
        /// Forwards the client's payment notice to the store named in "store"; an unknown store
        /// gets Charge_BadStore.
        /// </summary>
        public static async ETTask<DData> CHARGE_FAKE_NOTIFY(this ETModel.ChargeComponent self, Role role, DData args)
        {
            var store = SingleComponent<StoreComponent>.Instance.Get(args.QueryString("store"));
            if (store != null)
            {
                return await store.ClientNotify(role, args);
            }
            return ResponseUtil.CommonError("Charge_BadStore");
        }

        /// <summary>
        /// Always uses the "hive" store; the verify and restore handlers both forward to the same
        /// ClientNotify.
        /// </summary>
        public static async ETTask<DData> CHARGE_HIVE_VERIFY(this ETModel.ChargeComponent self, Role role, DData args)
        {
            var store = SingleComponent<StoreComponent>.Instance.Get("hive");
            if (store != null)
            {
                return await store.ClientNotify(role, args);
            }
            return ResponseUtil.CommonError("Charge_BadStore");
        }

        public static async ETTask<DData> CHARGE_HIVE_RESTORE(this ETModel.ChargeComponent self, Role role, DData args)
        {
            var store = SingleComponent<StoreComponent>.Instance.Get("hive");
            if (store != null)
            {
                return await store.ClientNotify(role, args);
            }
            return ResponseUtil.CommonError("Charge_BadStore");
        }

        /// <summary>
        /// The checksum is recomputed from the guid, bill number, order id, pay mode, currency and
        /// paid amount. A mismatch is only logged and still answered with Success, and the order is
        /// not touched. A valid notice marks the order and pushes pending orders to the player.
        /// </summary>
        public static async ETTask<DData> CMD_C2G_NOTIFY_CHARGED(this ETModel.ChargeComponent self, DData args)
        {
            var guid = args.QueryString("guid");
            var billNo = args.QueryString("billNo");
            var orderId = args.QueryString("orderId");
            var payMode = args.QueryString("paymode");
            var currency = args.QueryString("currency");
            var totalMoney = args.QueryInt("paid");
            var orderSign = StoreComponentSystem.MakeChecksum(SingleComponent<StoreComponent>.Instance, guid, billNo, orderId, payMode, currency, totalMoney);
            if (orderSign != args.QueryString("sign"))
            {
                Log.Warning($"CMD_C2G_NOTIFY_CHARGED: bad order sign with args({args})");
                return ResponseUtil.Success;
            }
            var ok = await SingleComponent<OrderComponent>.Instance.Notify(guid, billNo, orderId, payMode, currency, totalMoney);
            if (ok)
            {
                self.NotifyNewOrder(guid);
            }
            return ResponseUtil.Success;
        }
        /// <summary>
        /// 充值拉回
        /// </summary>
        public static async ETTask<DData> CMD_P2G_STORE_REFUND(this ETModel.ChargeComponent self, DData args)
        {
            var role = args.QueryString("role");
            if (string.IsNullOrEmpty(role))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // 1st, find the index of corresponding mail if exists.
            var billNo = args.QueryString("billNo");
            var orderId = args.QueryString("orderId");
            if (string.IsNullOrEmpty(billNo) && string.IsNullOrEmpty(orderId))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            var mailData = await MailComponentSystem.ReadRangeAsync(SingleEntity<MailComponent>.Instance, role, 0L);
            if (mailData.Datas != null)
            {
                foreach (var kv in mailData.Datas)
                {
                    var row = MailData.Restore(kv.Key, kv.Value);
                    if (row.IsCharge)
                    {
                        var receipt = PayReceipt.FromMail(row.Charge);
                        if ((!string.IsNullOrEmpty(orderId) && receipt.OrderId == orderId) || (!string.IsNullOrEmpty(billNo) && receipt.BillNo == billNo))
                        {
                            var switchErr = await WithMailChargeRefund(role, row, receipt);
                            if (switchErr != null)
                            {
                                return ResponseUtil.CommonError(switchErr);
                            }
                            // When the match came from the order id alone, the bill number from
                            // the mail is copied into args so the downstream command gets it.
                            if (string.IsNullOrEmpty(billNo))
                            {
                                args.Set("billNo", receipt.BillNo);
                            }
                            break;
                        }
                    }
                }
            }
            // 2nd, notify the game server to do real job
            var result = await InnerCommand.Send(AppType.AllServer, 5007, args);
            return result;
        }

        /// <summary>
        /// Same argument checks as the refund handler, but no mail is touched; the request goes to
        /// command 5008 as is.
        /// </summary>
        public static async ETTask<DData> CMD_P2G_STORE_REPAY(this ETModel.ChargeComponent self, DData args)
        {
            var role = args.QueryString("role");
            if (string.IsNullOrEmpty(role))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            var billNo = args.QueryString("billNo");
            var orderId = args.QueryString("orderId");
            if (string.IsNullOrEmpty(billNo) && string.IsNullOrEmpty(orderId))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // 2nd, notify the game server to do real job
            var result = await InnerCommand.Send(AppType.AllServer, 5008, args);
            return result;
        }

        /// <summary>
        /// Returns null to allow the purchase, otherwise an error key. An empty product id returns
        /// an empty string, which is not null and so counts as a refusal. A gift type that matches
        /// no activity, theme or gift pack gets Charge_BadGiftType. Cards are refused while their
        /// vip-buy flag is set, meaning a mailed card has not been consumed yet.
        /// </summary>
        public static string CheckBuy(this ETModel.ChargeComponent self, Role role, string productId, string giftType = null, int giftId = 0)
        {
            if (string.IsNullOrEmpty(productId))
            {
                return string.Empty;
            }
            var config = ChargeConfigCategory.Instance.GetProduct(productId);
            if (config == null || config.Disable)
            {
                return "Charge_BadProduct";
            }
            // 判断业务
            if (!string.IsNullOrEmpty(giftType))
            {
                // 活动
                var actId = ActivitiesConfigCategory.Instance.GetIDByGiftType(giftType);
                if (actId != 0)
                {
                    return ActivityComponentSystem.CheckCharge(SingleComponent<ActivityComponent>.Instance, role, actId, giftId, giftType, productId);
                }
                else
                {
                    // 主题
                    var thmId = ThemesConfigCategory.Instance.GetIDByGiftType(giftType);
                    if (thmId != 0)
                    {
                        return ThemeComponentSystem.CheckCharge(SingleComponent<ThemeComponent>.Instance, role, thmId, giftId, giftType, productId);
                    }
                    else
                    {
                        // 礼包
                        var packId = GiftPacksConfigCategory.Instance.GetIDByGiftType(giftType);
                        if (packId != 0)
                        {
                            // 计费点活动类礼包
                            return GiftPackComponentSystem.CheckBuy(SingleComponent<GiftPackComponent>.Instance, role, packId, giftId, false, productId);
                        }
                    }
                    return "Charge_BadGiftType";
                }
            }
            switch (productId)
            {
                // 月卡
                case "m_card":
                    if (role.Charge.IsVipBuy(1))
                    {
                        return "Activity_RepeatMail";
                    }
                    break;
                // 超级月卡
                case "s_card":
                    if (role.Charge.IsVipBuy(2))
                    {
                        return "Activity_RepeatMail";
                    }
                    break;
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// The config lookup needs no null check because CheckBuy has already refused unknown or
        /// disabled products. The balance is checked against the currency-specific voucher price.
        /// </summary>
        public static string CheckBuyByVoucher(this ETModel.ChargeComponent self, Role role, string currency, string productId, string giftType = null, int giftId = 0)
        {
            var ret = self.CheckBuy(role, productId, giftType, giftId);
            if (ret != null)
            {
                return ret;
            }
            var config = ChargeConfigCategory.Instance.GetProduct(productId);
            if (!role.CheckVoucher(config.GetVoucher(currency)))
            {
                return "NotEnough_Voucher";
            }
            return null;
        }

        /// <summary>
        /// Returns null when the refund went through, otherwise an error key. A mail whose
        /// attachments were already claimed cannot be withdrawn. Unclaimed attachments are deleted
        /// through PlayerSystem.Run on the loaded player before Refund runs; a mail without
        /// attachments skips the deletion.
        /// </summary>
        internal static async ETTask<string> WithMailChargeRefund(string guid, MailData mail, PayReceipt receipt)
        {
            if (mail.HasAttach && mail.IsAttachRead)
            {
                return "Charge_Confirm_Receipt";
            }
            var player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(RadixHelper.UID(guid));
            if (player == null)
            {
                return "User_Player_Not_Found";
            }
            if (mail.HasAttach)
            {
                // The deletion reports a refusal through the "msg" field of the shared result,
                // which is checked right after.
                var result = await PlayerSystem.Run(player, (r, a) => DeleteChargeMailAsync(r, mail.IID, a), "RefundAsync");
                var msg = result.QueryString("msg");
                if (!string.IsNullOrEmpty(msg))
                {
                    return msg;
                }
            }
            SingleComponent<ETModel.ChargeComponent>.Instance.Refund(player.Role, receipt);
            return null;
        }

        /// <summary>
        /// Fetches the mail again by index and checks it again, because it may have been claimed or
        /// removed since the caller looked. A missing or claimed mail sets msg to
        /// Charge_Confirm_Receipt and nothing is deleted.
        /// </summary>
        internal static async ETTask DeleteChargeMailAsync(Role role, long index, DData result)
        {
            var mail = await MailComponentSystem.GetMailAsync(SingleEntity<MailComponent>.Instance, role, index);
            if (mail == null || mail.IsAttachRead)
            {
                result.Set("msg", "Charge_Confirm_Receipt");
                return;
            }
            await MailComponentSystem.DeleteMailAsync(SingleEntity<MailComponent>.Instance, role, mail);
        }
    }
}
