/*
 * Turns charge receipts and client requests into theme-activity state changes and rewards. A paid
 * receipt enters GiveBonus. There, GiftId 0 on an upgradable theme means the upgrade purchase, and
 * any other case means the numbered gift config. GiveBonus sets flags and progress, builds the
 * reward list for the theme's subtype, and delivers it through ChargeComponent when ShipViaMail is
 * set or straight to the role otherwise. For mailed receipts the value-granting effects are held
 * back as "bought" marks (IsBuyVip, BuyGroupVip) until Consume applies them, and Refund reverses
 * the same marks and progress. The rest forwards task progress, draws, and rank insert/query/drop
 * calls to per-theme handlers, and serves the buy, bonus and task commands by pairing a Check*
 * call with the handler's Do* call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 主题组件
    /// </summary>
    public static partial class ThemeComponentSystem
    {
        #region 充值类型回调

        /// <summary>
        /// The receipt is passed by ref because BonusBlinkBox may clear ShipViaMail and set
        /// HideMagic. Those changes must reach the caller and the final ShipViaMail check at the
        /// end of this method.
        /// </summary>
        private static void GiveBonus(this ThemeComponent self, Role role, int themeId, ChargeConfig product, ref PayReceipt receipt, string logFrom)
        {
            // 查询主题活动
            Theme theme = role.GetTheme(themeId);
            // Example: GiftId 0 on a theme whose CanUpgrade is true takes the upgrade branch.
            // GiftId 3, or GiftId 0 on a theme that cannot upgrade, takes the per-gift branch with
            // config number no.
            int no = receipt.GiftId;
            if (no == 0 && theme.CanUpgrade())
            {
                // 购买开启主题活动
                if (receipt.ShipViaMail)
                {
                    // A mailed purchase only records the pending purchase. Consume later sets
                    // IsVip and clears IsBuyVip.
                    theme.IsBuyVip = true;
                }
                else
                {
                    // 确认主题活动开启
                    theme.IsVip = true;
                }

                // 发放价格奖励
                string name = null;
                // name and bonusInfos stay null for the blind box because it sends its own reward,
                // so the delivery block below skips it.
                List<BonusInfo> bonusInfos = null;
                // Type patterns are tested top to bottom. A theme matching an earlier case never
                // reaches a later one, so ThemeVip only sees themes not matched above.
                switch (theme)
                {
                    case ThemeBlindBox _:
                        BonusBlinkBox(role, theme, product, ref receipt, logFrom);
                        break;
                    case ThemeWeekCard _:
                        (name, bonusInfos) = BonusWeekCard(role, theme);
                        break;
                    case ThemeDailyGift _:
                        (name, bonusInfos) = BonusDailyGift(role, theme);
                        break;
                    case ThemeHeroDraw gifts:
                        (name, bonusInfos) = BonusThemeDraw(role, gifts, in receipt);
                        break;
                    case SpringVip _:
                        (name, bonusInfos) = BonusSpringVip(role, theme, in receipt);
                        break;
                    case IceSnowVip _:
                        (name, bonusInfos) = BonusIceSnowVip(role, theme, in receipt);
                        break;
                    case ThemeVip _:
                        (name, bonusInfos) = BonusThemeVip(role, theme, in receipt);
                        break;
                    default:
                        // Only a name is produced here, with no item list. On the mail path the
                        // charge component is still called, with a null list.
                        name = theme.GetConfig()?.Name;
                        break;
                }

                // 没有交付名称身份说明不需要交付奖励
                if (name != null || (bonusInfos != null && bonusInfos.Count > 0))
                {
                    // The mail path hands over the name and list even when the list is null or
                    // empty. The direct path sends only a non-empty list and uses the name for the
                    // mail title and overflow text.
                    if (receipt.ShipViaMail)
                    {
                        SingleComponent<ChargeComponent>.Instance.SendBonus(role, product, in receipt, bonusInfos, name,
                            logFrom);
                    }
                    else if (bonusInfos != null && bonusInfos.Count > 0)
                    {
                        role.SendBonus(bonusInfos, ActivitiesConfig.GetMailTitle(name),
                            ActivitiesConfig.GetMailOverflow(name), null, logFrom);
                    }
                }
            }
            else
            {
                // 发放奖励
                List<BonusInfo> bonusInfos = null;
                // The config of gift number no. Its Name is used for delivery below, so it is
                // dereferenced whenever the resulting list is non-empty.
                var themeConfig = theme.GetConfig(no);
                switch (theme)
                {
                    // Mixed themes grant the config's VIP bonus list and advance progress for this
                    // gift number.
                    case ThemeMixed _:
                        bonusInfos = themeConfig.GetVipBonusInfos();
                        theme.AddProgress(no);
                        break;
                    case ThemeFrontGift frontGift:
                        // BonusFrontGift handles its own state. When mailed it sets IsBuyVip;
                        // otherwise it adds progress through ConsumeFrontGift.
                        bonusInfos = BonusFrontGift(role, frontGift, in receipt, themeConfig);
                        break;
                    case ThemeCustomGift customGift:
                        // The reward is the config's fixed bonuses followed by the custom
                        // selections the theme holds for this gift number.
                        bonusInfos = new List<BonusInfo>();
                        bonusInfos.AddRange(themeConfig.GetBonusInfos());
                        bonusInfos.AddRange(themeConfig.GetCustomBonusInfos(customGift, no));
                        theme.AddProgress(no);
                        break;
                    case ThemeLevelVip _:
                        // When delivered directly this returns null, because ConsumeLevelVip
                        // already granted through the theme handler, so nothing is sent again
                        // below.
                        bonusInfos = BonusSpringLevelPass(role, theme, no, in receipt);
                        break;
                    default:
                        bonusInfos = themeConfig.GetBonusInfos();
                        // Sell-once themes record the purchase as a BonusFlag bit for no, while
                        // others count progress. Refund makes the same choice in reverse.
                        if (theme.IsSellOnce())
                        {
                            Theme.BonusFlag.Set(theme, no);
                        }
                        else
                        {
                            theme.AddProgress(no);
                        }

                        break;
                }

                // 发放奖励
                if (bonusInfos != null && bonusInfos.Count > 0)
                {
                    // Mailed rewards go through the charge component. Direct ones are sent to the
                    // role with mail title and overflow text derived from the gift config name.
                    if (receipt.ShipViaMail)
                    {
                        SingleComponent<ChargeComponent>.Instance.SendBonus(role, product, in receipt, bonusInfos,
                            themeConfig.Name, logFrom);
                    }
                    else
                    {
                        role.SendBonus(bonusInfos, ActivitiesConfig.GetMailTitle(themeConfig.Name),
                            ActivitiesConfig.GetMailOverflow(themeConfig.Name), null, logFrom);
                    }
                }
            }

            // 附件交付统计
            if (!receipt.ShipViaMail)
            {
                // Only direct deliveries are logged here; mailed ones are logged by Consume. The
                // blind box clears ShipViaMail first, so its purchases are logged here too.
                self.LogCharge(role, themeId, no);
            }
        }

        /// <summary>
        /// Finishes a purchase that GiveBonus delivered by mail, applying the effects it held back.
        /// A theme that no longer exists still gets its charge logged, plus an expired error.
        /// </summary>
        public static void Consume(this ThemeComponent self, Role role, int themeId, in PayReceipt receipt)
        {
            // 查询主题活动
            int no = receipt.GiftId;
            Theme theme = role.GetTheme(themeId);
            if (theme == null)
            {
                self.LogCharge(role, themeId, no);
                role.LogError($"{nameof(Consume)}主题活动({themeId}/{no})已过期");
                return;
            }

            // Upgrade purchase: the pending mark becomes an active VIP. Then any per-subtype
            // effect that GiveBonus skips for mailed receipts runs now, such as draw times or the
            // spring and ice-snow extras. ThemeDailyGift needs nothing extra.
            if (no == 0 && theme.CanUpgrade())
            {
                theme.IsVip = true;
                theme.IsBuyVip = false;
                switch (theme)
                {
                    case ThemeDailyGift _:
                        break;
                    case ThemeHeroDraw gifts:
                        ConsumeThemeDraw(role, gifts);
                        break;
                    case SpringVip _:
                        ConsumeSpringVip(role, theme);
                        break;
                    case IceSnowVip _:
                        ConsumeIceSnowVip(role, theme);
                        break;
                }
            }
            else
            {
                // Gift purchase: front gifts and level passes finish with shipViaMail true, which
                // clears their pending marks. Other themes already had their progress set in
                // GiveBonus.
                switch (theme)
                {
                    case ThemeFrontGift frontGift:
                        ConsumeFrontGift(role, theme, no, true);
                        break;
                    case ThemeLevelVip _:
                        ConsumeLevelVip(role, theme, no, true);
                        break;
                }
            }

            // Logged for every existing theme, whichever branch ran.
            self.LogCharge(role, themeId, no);
        }

        /// <summary>
        /// Reverses a purchase. Unlike Consume, a missing theme is ignored silently and nothing is
        /// logged.
        /// </summary>
        public static void Refund(this ThemeComponent self, Role role, int themeId, in PayReceipt receipt)
        {
            // 查询主题活动
            Theme theme = role.GetTheme(themeId);
            if (theme == null)
            {
                return;
            }

            int no = receipt.GiftId;
            if (no == 0 && theme.CanUpgrade())
            {
                // RefundDailyGift only acts while IsBuyVip is still set, so it must run before
                // IsBuyVip is cleared below. IsVip is left as it is.
                switch (theme)
                {
                    case ThemeDailyGift _:
                        RefundDailyGift(role, theme);
                        break;
                }

                theme.IsBuyVip = false;
            }
            else
            {
                switch (theme)
                {
                    case ThemeFrontGift frontGift:
                        RefundFrontGift(role, theme);
                        break;
                    default:
                        // Every theme other than ThemeFrontGift lands here, including those with
                        // their own case in GiveBonus. It clears the sell-once flag or subtracts
                        // one progress step for no.
                        if (theme.IsSellOnce())
                        {
                            Theme.BonusFlag.Set(theme, no, false);
                        }
                        else
                        {
                            theme.SubProgress(no);
                        }

                        break;
                }
            }
        }

        #endregion

        #region 周卡

        /// <summary>
        /// The reward and display name come from the week card config that the theme config points
        /// to through RefConfig.
        /// </summary>
        private static (string name, List<BonusInfo> bonusInfos) BonusWeekCard(Role role, Theme theme)
        {
            var config = ThemeWeekCardConfigCategory.Instance.Get(theme.GetConfig().RefConfig);
            return (config.Name, config.GetBonusInfos());
        }

        #endregion

        #region 日礼

        /// <summary>
        /// The name comes from the theme config and the items from the theme's upgrade bonus.
        /// </summary>
        private static (string name, List<BonusInfo> bonusInfos) BonusDailyGift(Role role, Theme theme)
        {
            var config = theme.GetConfig();
            var bonus = theme.GetUpgradeBonus();
            return (config.Name, bonus);
        }

        /// <summary>
        /// Rolls back only a pending mailed purchase. For each non-free config, progress for its
        /// number is subtracted. Example: configs 1 (free), 2 and 3 give SubProgress(2) and
        /// SubProgress(3).
        /// </summary>
        private static void RefundDailyGift(Role role, Theme theme)
        {
            if (!theme.IsBuyVip)
            {
                return;
            }

            var configs = theme.GetConfigs();
            foreach (var conf in configs)
            {
                if (!conf.Value.IsFree())
                {
                    theme.SubProgress(conf.Value.No);
                }
            }
        }

        #endregion

        #region 英雄转盘

        private static (string name, List<BonusInfo> bonusInfos) BonusThemeDraw(Role role, ThemeHeroDraw theme,
            in PayReceipt receipt)
        {
            // Draw times are added here for direct delivery and by Consume for mailed delivery, so
            // either way they are added once.
            if (!receipt.ShipViaMail)
            {
                ConsumeThemeDraw(role, theme);
            }

            var config = theme.GetConfig();
            // Config 0 holds the upgrade reward. If it is missing, the list is null and only the
            // name is delivered.
            var bonusConf = theme.GetConfig(0);
            return (config.Name, bonusConf?.GetBonusInfos());
        }

        private static void ConsumeThemeDraw(Role role, ThemeHeroDraw theme)
        {
            // Each call adds the theme's VIP draw times on top of the current count.
            var num = theme.GetVipBonusDrawTimes();
            theme.VipDrawTimes += num;
        }

        #endregion

        #region 礼物盲盒

        /// <summary>
        /// The blind box is always settled immediately. A mailed receipt is switched to direct
        /// delivery and reported consumed to the charge component, and both VIP flags are reset
        /// after every purchase.
        /// </summary>
        private static void BonusBlinkBox(Role role, Theme theme, ChargeConfig product, ref PayReceipt receipt, string logFrom)
        {
            if (receipt.ShipViaMail)
            {
                receipt.ShipViaMail = false;
                SingleComponent<ChargeComponent>.Instance.NotifyConsumed(role, in receipt);
            }

            receipt.HideMagic = true;

            theme.IsVip = false;
            theme.IsBuyVip = false;

            // 获取随机盲盒奖励
            ++theme.ProgValue;
            var category = theme.GetCategory();
            var maxNo = category.GetMaxNo();
            if (theme.ProgValue <= maxNo)
            {
                var tempConfigs = new List<ThemeConfig>();
                // Candidates are numbers 1..maxNo not yet bonused. RandomX picks one using each
                // config's Worth in the selector.
                for (var i = 1; i <= maxNo; i++)
                {
                    if (theme.IsBonused(i))
                    {
                        continue;
                    }

                    tempConfigs.Add(category.GetConfig(i));
                }

                if (tempConfigs.Count > 0)
                {
                    var conf = RandomX.I.Select(tempConfigs, v => v.Worth);
                    if (conf != null)
                    {
                        // The drawn number is marked before sending, so later purchases exclude
                        // it.
                        theme.SetBonused(conf.No);
                        // 发放奖励
                        var bonusInfos = conf.GetBonusInfos();
                        if (bonusInfos != null && bonusInfos.Count > 0)
                        {
                            var themeConfig = theme.GetConfig();
                            role.SendBonus(bonusInfos, ActivitiesConfig.GetMailTitle(themeConfig.Name),
                                ActivitiesConfig.GetMailOverflow(themeConfig.Name), null, logFrom, 1);
                        }

                        // 通知客户端加载动画
                        role.AddExtraMessage(92, conf.No, receipt.IsFakePay);
                    }
                }
            }
        }

        #endregion

        #region 冰雪童话 | 踏青寻访

        private static void ConsumeIceSnowVip(Role role, Theme theme)
        {
            // The paid theme's subtype selects a target theme type and a percentage.
            // AnniversaryVip and SpringOutingVip are checked before IceSnowVip.
            int svpType;
            int ratio;
            switch (theme)
            {
                case AnniversaryVip _:
                    svpType = 225;
                    ratio = 20;
                    break;
                case SpringOutingVip _:
                    svpType = 138;
                    ratio = 20;
                    break;
                case IceSnowVip _:
                    svpType = 115;
                    ratio = 20;
                    break;
                default:
                    svpType = 0;
                    ratio = 0;
                    break;
            }

            // Only a target that is an IceSnowHouse is changed. Integer arithmetic: Diamond 250
            // with ratio 20 becomes 250 + 50 = 300, and Diamond 7 becomes 7 + 1 = 8.
            if (role.GetThemeByType(svpType) is IceSnowHouse vip)
            {
                vip.Diamond += vip.Diamond * ratio / 100;
            }
        }

        #endregion

        #region 踏青寻访

        /// <summary>
        /// Grants the VIP part of appointment tasks already claimed in theme type 206. It does
        /// nothing if that theme is missing or expired, or has no task list.
        /// </summary>
        private static void ConsumeSpringVip(Role role, Theme theme)
        {
            var appointment = role.GetThemeByType(206);
            if (appointment == null || appointment.IsExpired())
            {
                return;
            }

            var tasks = appointment.GetTasks();
            if (tasks == null)
            {
                return;
            }

            var vip2 = role.GetThemeByType(211);
            var isVip2 = vip2?.IsVip ?? false;

            BonusInfos builder = BonusInfos.Create();
            // Each claimed task adds its VipBonus item times VipNum to the builder. Unclaimed
            // tasks add nothing here.
            foreach (var kv in tasks)
            {
                if (appointment.IsTaskBonused(kv.Key))
                {
                    var conf = kv.Value as SpringAppointmentTaskConfig;
                    var bonus = BonusInfo.Build(conf.VipBonus, conf.VipNum);
                    builder.Add(bonus);
                }
            }

            // Rewards go straight to the role under the appointment theme's name, and only when at
            // least one task qualified.
            if (!builder.IsEmpty)
            {
                var bonusInfos = builder.Export();
                role.GiveBonus(bonusInfos, appointment.GetConfig().Name);
            }
        }

        #endregion

        #region 冰雪童话直售

        /// <summary>
        /// Same pattern as the spring sale. The Diamond bonus is applied now for direct delivery
        /// and deferred to Consume for mailed delivery, and items come from config 0.
        /// </summary>
        private static (string name, List<BonusInfo> bonusInfos) BonusIceSnowVip(Role role, Theme theme,
            in PayReceipt receipt)
        {
            var config = theme.GetConfig();
            var bonusConf = theme.GetConfig(0);

            if (!receipt.ShipViaMail)
            {
                ConsumeIceSnowVip(role, theme);
            }

            return (config.Name, bonusConf?.GetBonusInfos());
        }

        #endregion

        #region 踏青预约会直售礼包

        private static (string name, List<BonusInfo> bonusInfos) BonusSpringVip(Role role, Theme theme,
            in PayReceipt receipt)
        {
            var config = theme.GetConfig();
            var bonusConf = theme.GetConfig(0);

            if (!receipt.ShipViaMail)
            {
                ConsumeSpringVip(role, theme);
            }

            return (config.Name, bonusConf?.GetBonusInfos());
        }

        #endregion

        #region 七周年图鉴直售礼包

        /// <summary>
        /// Returns one unit of the config's Card item only when VER.UseVipFakeItem is on and Card
        /// is positive. Otherwise the list is null, so only the name reaches the mail path and
        /// direct delivery sends nothing.
        /// </summary>
        private static (string name, List<BonusInfo> bonusInfos) BonusThemeVip(Role role, Theme theme,
            in PayReceipt receipt)
        {
            var config = theme.GetConfig();

            if (VER.UseVipFakeItem && config.Card > 0) // 测试服使用虚拟道具
            {
                return (config.Name, new List<BonusInfo> {BonusInfo.Build(config.Card, 1)});
            }

            return (config.Name, null);
        }

        #endregion

        #region 奖励集合三段式

        /// <summary>
        /// Mailed: marks gift no as bought and returns its config rewards for the mail, or null if
        /// the config is missing. Direct: activates the group bit and grants through the handler,
        /// returning null.
        /// </summary>
        private static List<BonusInfo> BonusSpringLevelPass(Role role, Theme theme, int no, in PayReceipt receipt)
        {
            if (receipt.ShipViaMail)
            {
                var config = theme.GetConfig(no);
                theme.SetBuyGroupVip(no);
                if (config == null)
                {
                    return null;
                }

                return config.GetBonusInfos();
            }
            else
            {
                theme.SetGroupVip(no);
                ConsumeLevelVip(role, theme, no);
                return null;
            }
        }

        /// <summary>
        /// State is set before the rewards are chosen. Mailed sets IsBuyVip; direct adds progress
        /// immediately.
        /// </summary>
        private static List<BonusInfo> BonusFrontGift(Role role, ThemeFrontGift theme, in PayReceipt receipt,
            ThemeConfig config)
        {
            if (receipt.ShipViaMail)
            {
                theme.IsBuyVip = true;
            }
            else
            {
                ConsumeFrontGift(role, theme, receipt.GiftId);
            }

            // 精选英雄增强包特殊处理
            if (theme is ThemeHeroBoostGift heroBoost)
            {
                // Hero boost gifts return their own list and skip the config's fixed and custom
                // bonuses. The state change above has already happened.
                return heroBoost.GetHeroBoostBonus(receipt.GiftId);
            }

            var bonusInfos = new List<BonusInfo>();
            bonusInfos.AddRange(config.GetBonusInfos());
            bonusInfos.AddRange(config.GetCustomBonusInfos(theme, receipt.GiftId));
            return bonusInfos;
        }

        /// <summary>
        /// shipViaMail is true only when called from Consume, where it clears the pending mark.
        /// Progress for no is added in both cases.
        /// </summary>
        private static void ConsumeFrontGift(Role role, Theme theme, int no, bool shipViaMail = false)
        {
            if (shipViaMail)
            {
                theme.IsBuyVip = false;
            }

            theme.AddProgress(no);
        }

        private static void RefundFrontGift(Role role, Theme theme)
        {
            theme.IsBuyVip = false;
        }

        /// <summary>
        /// With shipViaMail (from Consume), bit no is set in GroupVip and BuyGroupVip is reset to
        /// 0. Otherwise the pass reward is granted at once through the theme's handler.
        /// </summary>
        private static void ConsumeLevelVip(Role role, Theme theme, int no, bool shipViaMail = false)
        {
            if (shipViaMail)
            {
                // The property is copied into a local because SetBit needs a ref variable. The
                // result is written back afterwards.
                var value = theme.GroupVip;
                BitsHelper.SetBit(ref value, no, true);
                theme.GroupVip = value;
                theme.BuyGroupVip = 0;
            }
            else
            {
                // 直接给奖
                var handler =
                    SingleComponent<ThemeComponent>.Instance.GetHandler(theme.GetConfig().Id);
                if (handler != null)
                {
                    handler.DoBonus(role, 0); // 会自动选通行证奖励
                }
            }
        }

        #endregion

        private static void LogCharge(this ThemeComponent self, Role role, int themeId, int no)
        {
            // Logs the theme id and gift number for the role's player, with both flags false.
            LogUtil.LogTheme(role.Player, themeId, no, false, false);
        }

        /// <summary>
        /// Broadcasts task progress to every subscribed receiver. Task 16 is also broadcast as task
        /// 22 with the same value and argument.
        /// </summary>
        public static void AddTaskProg(this ThemeComponent self, Role role, int taskId, int value, int taskArg = 0)
        {
            try
            {
                self.TaskReceivers?.Invoke(role, taskId, value, taskArg);
                
                if (taskId == 16)
                {
                    self.TaskReceivers?.Invoke(role, 22, value, taskArg);
                }
            }
            catch (System.Exception e)
            {
                // A receiver's exception is logged and swallowed. If the first broadcast throws,
                // the task-22 broadcast is skipped.
                Log.Error(e);
            }
        }

        public static void TryInsertRankByType(this ThemeComponent self, Role role, int themePoolId, long score)
        {
            // Nothing happens if the role has no theme of this type. The insert is started without
            // waiting for it.
            var theme = role.GetThemeByType(themePoolId);
            if (theme != null)
            {
                self.TryInsertRankAsync(role, theme, score).Coroutine();
            }
        }

        /// <summary>
        /// 尝试插入排行记录（自动根据排行调度器设定排行日期）
        /// </summary>
        public static void TryInsertRank(this ThemeComponent self, Role role, Theme theme, long score,
            long rankDate = 0)
        {
            // Fire-and-forget: the caller continues before the insert completes, and a failure
            // does not reach it.
            self.TryInsertRankAsync(role, theme, score, rankDate).Coroutine();
        }

        /// <summary>
        /// 尝试插入排行记录（自动根据排行调度器设定排行日期）
        /// </summary>
        public static async ETTask TryInsertRankAsync(this ThemeComponent self, Role role, Theme theme, long score,
            long rankDate = 0)
        {
            // A null theme is ignored. A theme without a rank handler logs an error and inserts
            // nothing.
            if (theme == null) return;

            var handler = self.GetRankHandler(theme.ID);
            if (handler == null)
            {
                Log.Error($"{theme.GetConfig().Name}/{theme.ID}未实现活动排行调度器{nameof(IThemeRankHandler)}");
                return;
            }

            // rankDate is passed through unchanged, so the handler decides what 0 means.
            await handler.TryInsertAsync(role, score, rankDate);
        }

        public static void TryIncrementRankScore(this ThemeComponent self, int type, int subType, string guid,
            long score, long rankDate)
        {
            self.TryIncrementRankScoreAsync(type, subType, guid, score, rankDate).Coroutine();
        }

        /// <summary>
        /// Increments only when the handler's CheckRule passes, using the handler's rank type
        /// resolution of rankDate. A missing handler is reported with the theme config's name
        /// looked up by subType.
        /// </summary>
        public static async ETTask TryIncrementRankScoreAsync(this ThemeComponent self, int type, int subType,
            string guid, long score, long rankDate)
        {
            var handler = self.GetRankHandler(subType);
            if (handler == null)
            {
                var themeConfig = ThemesConfigCategory.Instance.Get(subType);
                Log.Error($"{themeConfig.Name}/{subType}未实现活动排行调度器{nameof(IThemeRankHandler)}");
                return;
            }

            if (handler.CheckRule())
            {
                await Api.Rank.TryIncrementAsync(type, subType, guid, score, handler.GetRankDate(rankDate),
                    0);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<RankRecord[]> QueryRankRecordsAsync(this ThemeComponent self, int themeId, int from,
            int count, long rankDate = 0)
        {
            var handler = self.GetRankHandler(themeId);
            // The handler supplies the rank type and resolves rankDate; themeId is used as the
            // rank sub-type.
            return Api.Rank.QueryRecordsAsync(handler.RankType, themeId, from, count, handler.GetRankDate(rankDate));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<RankMember[]> QueryRankMembersAsync(this ThemeComponent self, int themeId, int from,
            int count, long rankDate = 0)
        {
            var handler = self.GetRankHandler(themeId);
            return Api.Rank.QueryMembersAsync(handler.RankType, themeId, from, count, handler.GetRankDate(rankDate));
        }

        public static void DropRank(this ThemeComponent self, int themeId)
        {
            var handler = self.GetRankHandler(themeId);
            if (handler != null)
            {
                // Anniversary game rankings are split over four sub-types, derived from the theme
                // id for i = 1..4, and each is dropped. Other themes drop one ranking keyed by
                // themeId.
                if (handler is Theme_AnniversaryGame)
                {
                    for (int i = 1; i <= 4; i++)
                    {
                        Api.Rank.Drop(handler.RankType, themeId.GetAnniversaryGameRankSubType(i),
                            handler.GetRankDate(0));
                    }
                }
                else
                {
                    Api.Rank.Drop(handler.RankType, themeId, handler.GetRankDate(0));
                }
            }
        }

        public static void DropRank(this ThemeComponent self)
        {
            // Walks every registered handler and drops rankings only for those that implement
            // IThemeRankHandler and report Support.
            foreach (var kv in self.Handlers)
            {
                var rankHandler = kv.Value as IThemeRankHandler;
                if (rankHandler != null)
                {
                    if (rankHandler.Support)
                    {
                        if (kv.Value is Theme_AnniversaryGame)
                        {
                            for (int i = 1; i <= 4; i++)
                            {
                                Api.Rank.Drop(rankHandler.RankType,
                                    rankHandler.ID.GetAnniversaryGameRankSubType(i),
                                    rankHandler.GetRankDate(0));
                            }
                        }
                        else
                        {
                            Api.Rank.Drop(rankHandler.RankType, rankHandler.ID, rankHandler.GetRankDate(0));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 分派奖励
        /// </summary>
        public static void DoBonus(this ThemeComponent self, Role role, int id, int no)
        {
            // Does nothing when no handler is registered for the id.
            var handler = self.GetHandler(id);
            if (handler != null)
            {
                handler.DoBonus(role, no);
            }
        }

        /// <summary>
        /// 逻辑结算
        /// </summary>
        public static void AssignBalance(this ThemeComponent self, Role role, int classId)
        {
            // Calls Balance on each ThemeAssign whose Normal or Thrones array contains classId. A
            // null array counts as not containing it.
            var themes = role.Themes;
            foreach (var obj in themes.Values)
            {
                if (!(obj is ThemeAssign theme))
                    continue;

                var normals = theme.Normal;
                var thrones = theme.Thrones;
                // && binds tighter than ||, so each array is null-checked before it is searched.
                if (!(normals != null && Array.IndexOf(normals, classId) >= 0 ||
                    thrones != null && Array.IndexOf(thrones, classId) >= 0))
                    continue;

                theme.Balance();
            }
        }

        /// <summary>
        /// Returns false, charging nothing, when the theme config has no draw-prop category.
        /// Otherwise it charges, awards and updates the rank, and returns true.
        /// </summary>
        private static async ETTask<bool> DoDraw(this ThemeComponent self, Role role, Theme theme, int num,
            int[] extraItems, int pool = 0, int scoreValue = 1, bool isAsync = false)
        {
            var config = theme.GetConfig();
            var propConfig = config.GetCategory3<ThemeDrawPropConfigCategory>();
            if (propConfig == null)
            {
                return false;
            }

            var items = config.GetItems();
            // With more than one configured item and a positive pool, the pool id itself is the
            // item charged; otherwise the config's default item is. num units are consumed.
            var costItem = items.Length > 1 && pool > 0 ? pool : config.GetItem();
            role.CostItem(costItem, num, config.Name);
            // Example: num 10 and scoreValue 2 add 10 to ProgValue and 20 to ProgValue2.
            theme.ProgValue += num;
            theme.ProgValue2 += num * scoreValue;

            // 额外产出
            items = config.GetItems();
            // Item i is paired with extraItems[i] only up to the shorter length, and each positive
            // entry gives extraItems[i] × num. Items [A,B,C] with extras [0,3] give only B, 3 ×
            // num of it.
            var extraLen = Math.Min(items.Length, extraItems.Length);
            for (var i = 0; i < extraLen; i++)
            {
                if (extraItems[i] > 0)
                {
                    role.GiveBonus(items[i], extraItems[i] * num, config.Name);
                }
            }

            // The pool defaults to the theme id. SelectMulti returns draw counts keyed by config
            // index, and each entry grants count × conf.Num of its item.
            pool = pool > 0 ? pool : theme.ID;
            var propConfigs = propConfig.GetConfigs(pool);
            var weights = propConfig.GetWeights(pool);
            var result = RandomX.I.SelectMulti(weights, num);
            foreach (var kv in result)
            {
                var conf = propConfigs[kv.Key];
                role.GiveBonus(conf.ItemId, kv.Value * conf.Num, config.Name);
            }

            // RankScore is read after the progress updates above. isAsync waits for the insert;
            // otherwise it is fire-and-forget.
            if (isAsync)
            {
                await self.TryInsertRankAsync(role, theme, theme.RankScore);
            }
            else
            {
                self.TryInsertRank(role, theme, theme.RankScore);
            }

            return true;
        }

        public static void TryGiveSurpriseBonus(this ThemeComponent self, Role role, int unlockKind, int amount,
            string logFrom, int type)
        {
            var theme = role.GetThemeByType(type);
            // Only types 116 and 139 are handled, each through its own surprise theme. A missing
            // or expired theme, or an empty reward, grants nothing.
            if (theme == null || theme.IsExpired()) return;

            switch (type)
            {
                case 116:
                {
                    var bonusInfos = (theme as IceSnowSurprise)
                        .GetSurpriseBonus(5, amount)
                        .Export();
                    if (bonusInfos.Count > 0)
                    {
                        role.GiveBonus(bonusInfos, logFrom);
                    }

                    break;
                }
                case 139:
                {
                    var bonusInfos = (theme as SpringOutingSurprise)
                        .GetSurpriseBonus(5, amount)
                        .Export();
                    if (bonusInfos.Count > 0)
                    {
                        role.GiveBonus(bonusInfos, logFrom);
                    }

                    break;
                }
            }
        }

        #region 消息处理

        /// <summary>
        /// Validation by CheckBuy must pass before the handler's DoBuy runs. Either error string
        /// becomes a common error response. The method completes without a real await.
        /// </summary>
        public static async ETTask<DData> CMD_THEME_BUY(this ThemeComponent self, Role role, DData args)
        {
            var id = args.QueryInt("id");
            var no = args.QueryInt("no");
            var num = args.QueryInt("num");
            string error = self.CheckBuy(role, id, no, num);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            var handler = self.GetHandler(id);
            error = handler.DoBuy(role, no, num);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_THEME_BONUS(this ThemeComponent self, Role role, DData args)
        {
            var id = args.QueryInt("id");
            // Without "no", every claimable number collected by CheckBonus is claimed in turn.
            // Each is rechecked just before DoBonus, so changes from earlier claims in the loop
            // are seen.
            if (!args.ContainsKey("no"))
            {
                var bonusSucc = false;
                var tempNos = Pools.GetList<int>();
                var error = self.CheckBonus(role, id, ref tempNos);
                if (error == null)
                {
                    var handler = self.GetHandler(id);
                    foreach (var no in tempNos)
                    {
                        error = self.CheckBonus(role, id, no);
                        if (error != null)
                        {
                            // The loop stops at the first failure. If at least one claim
                            // succeeded, the response is still Success and the later error is
                            // dropped.
                            break;
                        }

                        error = handler.DoBonus(role, no);
                        if (error != null)
                        {
                            break;
                        }

                        bonusSucc = true;
                    }
                }

                // The pooled list is released on every path before returning. If the list was
                // empty and no error was set, bonusSucc stays false and CommonError receives null.
                Pools.Release(tempNos);
                if (!bonusSucc) return ResponseUtil.CommonError(error);
            }
            else
            {
                // With "no", only that number is checked and claimed, and the first error is
                // returned.
                var no = args.QueryInt("no");
                var error = self.CheckBonus(role, id, no);
                if (error != null)
                {
                    return ResponseUtil.CommonError(error);
                }

                var handler = self.GetHandler(id);
                error = handler.DoBonus(role, no);
                if (error != null)
                {
                    return ResponseUtil.CommonError(error);
                }
            }

            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_THEME_TASK(this ThemeComponent self, Role role, DData args)
        {
            var id = args.QueryInt("id");
            var isAll = args.QueryBoolean("isAll");
            var isGroup = args.QueryBoolean("isGroup");
            // isAll takes precedence over isGroup. When neither is set, the single task in "task"
            // is checked and claimed.
            if (isAll)
            {
                var error = self.CheckBonusTasks(role, id);
                if (error != null)
                {
                    return ResponseUtil.CommonError(error);
                }

                var handler = self.GetHandler(id);
                error = handler.DoBonusTasks(role);
                if (error != null)
                {
                    return ResponseUtil.CommonError(error);
                }
            }
            else if (isGroup)
            {
                var group = args.QueryInt("group");
                string error = self.CheckBonusGroupTasks(role, id, group);
                if (error != null)
                {
                    return ResponseUtil.CommonError(error);
                }

                var handler = self.GetHandler(id);
                error = handler.DoBonusGroupTasks(role, group);
                if (error != null)
                {
                    return ResponseUtil.CommonError(error);
                }
            }
            else
            {
                var task = args.QueryInt("task");
                var error = self.CheckBonusTask(role, id, task);
                if (error != null)
                {
                    return ResponseUtil.CommonError(error);
                }

                var handler = self.GetHandler(id);
                error = handler.DoBonusTask(role, task);
                if (error != null)
                {
                    return ResponseUtil.CommonError(error);
                }
            }

            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        #endregion
    }
}
