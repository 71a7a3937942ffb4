/*
 * Server-side precondition checks for theme actions such as buying, charging, claiming rewards,
 * drawing, battling and sending red packets. Nearly every check first rejects a missing, expired
 * or unopened theme, then narrows by the theme's runtime type or marker interface, then tests
 * progress, claim flags, limits and costs against the Role. The result is null when the action may
 * proceed, string.Empty for a rejection with no named key, or a message key string. Many checks
 * end by passing the reward or cost to role.CheckBonus or role.CheckCostX, so the role has the
 * last word. Awake loads themes and starts initialisation, and Construct builds Theme subclasses
 * through a reflected constructor map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ETModel;

#pragma warning disable CS1591

namespace ETHotfix
{
    public static partial class ThemeComponentSystem
    {
        /// <summary>
        /// The order of the tests decides which key is returned. A missing or expired theme gives
        /// Activity_Over, an unknown prop type gives Data_Error, and joining after GetJoinLimitTime
        /// gives Activity_Over. Because of this order, a bad prop type sent after the join deadline
        /// still reports Data_Error.
        /// </summary>
        private static string CheckMergeBigWatermelonPropRunState(ThemeMergeBigWatermelon theme, int propType, long seed)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            if (!IsMergeBigWatermelonPropType(propType))
            {
                return "Data_Error";
            }
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return "Activity_Over";
            }
            // The client seed must be positive and equal to the theme's own positive seed, and a
            // run level must have started. For example, seed 5 against theme.Seed 7 fails, and so
            // does a matching seed while RunLevel is 0.
            if (seed <= 0 || theme.Seed <= 0 || seed != theme.Seed || theme.RunLevel <= 0)
            {
                return "Data_Error";
            }
            return null;
        }

        /// <summary>
        /// Load(false) runs to completion first. Init is then started as a coroutine and is not
        /// awaited, so Awake returns before Init finishes.
        /// </summary>
        public static void Awake(this ThemeComponent self)
        {
            self.Load(false);
            self.Init().Coroutine();
        }

        /// <summary>
        /// Builds the Theme subclass named by the config's entity type. The registered constructor
        /// must take (ThemeContainer, string, DData) in that order. An unregistered type is logged
        /// and yields null, and so does an object that is not a Theme, through the `as` cast.
        /// </summary>
        public static Theme Construct(this ThemeComponent self, ThemeContainer container, string index, DData entityDB)
        {
            // index must be numeric, because int.Parse throws on any other text.
            ThemesConfig config = ThemesConfigCategory.Instance.Get(int.Parse(index));
            // A missing config falls back to the ThemeCommon type name instead of failing.
            string typeName = config?.GetEntityType() ?? nameof (ThemeCommon);
            if (!self.Constructors.TryGetValue(typeName, out ConstructorInfo constructorInfo))
            {
                Log.Error("Can't find the Theme type of " + typeName);
                return null;
            }

            return constructorInfo.Invoke(new object[] { container, index, entityDB }) as Theme;
        }

#region 服务端用
        /// <summary>
        /// Validates a real-money charge. no == 0 on an upgradable theme is treated as the upgrade
        /// purchase, and every other no is treated as a tier purchase. Themes that are not
        /// IShopPurchasable are rejected with string.Empty.
        /// </summary>
        public static string CheckCharge(this ThemeComponent self, Role role, int themeId, int no, string giftType = null, string product = null)
        {
            var theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }
            if (!(theme is IShopPurchasable))
            {
                return string.Empty;
            }

            // Upgrade branch. A non-null product must match the theme config's ChargeItem. The
            // theme must not already be VIP or VIP-bought, and type-specific stock rules must
            // hold.
            if (no == 0 && theme.CanUpgrade())
            {
                if (product != null)
                {
                    //特殊需求，一个充值档可以充值多种礼包（充值id完全相同，区分来源）
                    var themeConfig = ThemesConfigCategory.Instance.Get(themeId);
                    if (themeConfig.ChargeItem != product)
                    {
                        return string.Empty;
                    }
                }
                if (theme.IsVip)
                {
                    // The error key for an already-VIP theme comes from the theme itself, not from
                    // a fixed key.
                    return theme.GetRepeatChargeError();
                }
                if (theme.IsBuyVip)
                {
                    return "Activity_RepeatMail";
                }

                if (theme is ThemeDailyGift)
                {
                    // A free first tier is skipped, so only paid tiers can block the upgrade. For
                    // configs [free, A, B], start is 1, and the upgrade is refused if A or B is
                    // sold out.
                    int start = theme.GetFirstConfig().IsFree() ? 1 : 0;
                    var configs = theme.GetCategory().GetValues();
                    for (int i = start; i < configs.Length; i++)
                    {
                        if (theme.IsSellout(configs[i].No))
                        {
                            return "Activity_SalesSingle";
                        }
                    }
                }

                if (theme is ThemeBlindBox)
                {
                    // When progress has reached the highest config No, no draws are left to buy.
                    if (theme.ProgValue >= theme.GetCategory().GetMaxNo())
                    {
                        return "Activity_LackDrawTimes";
                    }
                }

                return null;
            }

            // Tier branch. IsBuyVip blocks every tier charge, and not just the upgrade.
            if (theme.IsBuyVip)
            {
                return "Activity_RepeatMail";
            }
            if (theme is ThemeCustomGift themeCustomGift && !themeCustomGift.CheckFillCustom(no))
            {
                return "GiftPack_LackCustom";
            }
            if (theme is ThemeWelcomeBackBase themeWelcomeBackBase && !themeWelcomeBackBase.IsInStartupState())
            {
                return "Activity_Expired";
            }

            // The unlock test comes before the product match. A product equal to Product is
            // accepted. A product equal only to Product2 is accepted only while the config
            // IsInSale, or Activity_Expired is returned. Any other product is rejected with
            // string.Empty.
            if (product != null)
            {
                //特殊需求，一个充值档可以充值多种礼包（充值id完全相同，区分来源）
                var config = theme.GetConfig(no);
                if (!config.IsUnlock(role, theme))
                {
                    return string.Empty;
                }
                if (config.Product != product)
                {
                    if (config.Product2 != product)
                    {
                        return string.Empty;
                    }
                    if (!config.IsInSale())
                    {
                        return "Activity_Expired";
                    }
                }
            }

            // The sold-out test with bonus comes last, so the more specific errors above take
            // precedence.
            if (theme.IsSelloutWithBonus(no))
            {
                return "Activity_Sellout";
            }

            return null;
        }

        /// <summary>
        /// Validates a diamond purchase of num units of tier no. Charge-only tiers and locked tiers
        /// are rejected with string.Empty.
        /// </summary>
        public static string CheckBuy(this ThemeComponent self, Role role, int themeId, int no, int num)
        {
            var theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }
            if (!(theme is IShopPurchasable))
            {
                return string.Empty;
            }
            if (theme.IsSellout(no))
            {
                return "Activity_Sellout";
            }
            // The shop limit is tested only for multi-unit purchases; a single unit relies on the
            // sold-out test above. Example: 3 bought, num 2, limit 4 gives 5 > 4, so
            // Activity_ShopLimit.
            if (num > 1 && theme.ProgFragValue.Get(theme, no) + num > theme.GetShopLimit(no))
            {
                return "Activity_ShopLimit";
            }

            //特殊：必须先让玩家填写自定义，再购买
            if (theme is ThemeCustomGift themeCustomGift && !themeCustomGift.CheckFillCustom(no))
            {
                return "GiftPack_LackCustom";
            }

            var config = theme.GetConfig(no);
            if (config.IsCharge || !config.IsUnlock(role, theme))
            {
                return string.Empty;
            }

            // The diamond cost scales linearly, as Price * num.
            if (!role.CheckDiamond(config.Price * num))
            {
                return "NotEnough_Diamond";
            }

            // The final verdict is whether the role can receive the tier's final bonus.
            return role.CheckBonus(config.GetFinalBonusInfos());
        }

        /// <summary>
        /// Validates an exchange paid with items. num must be positive, and the tier must be
        /// unlocked and its system function opened.
        /// </summary>
        public static string CheckShop(this ThemeComponent self, Role role, int themeId, int no, int num = 1, bool prompt = false)
        {
            var theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }
            if (!(theme is IShopExchangeable))
            {
                return string.Empty;
            }

            var config = theme.GetConfig(no);
            if (num <= 0 || !config.IsUnlock(role, theme))
            {
                return string.Empty;
            }
            if (config.SysUnlock > 0 && !role.IsUnlock(config.SysUnlock))
            {
                return "Unlock_Function";
            }

            int shopLimit = theme.GetShopLimit(no);
            // A shop limit of -1 means the tier is unlimited, and the quantity tests are skipped.
            if (shopLimit != -1)
            {
                int qty = theme.GetQuantity(no);
                // A limit already reached gives Shopout, and a purchase that would exceed it gives
                // ShopLimit. With limit 5: qty 5 gives Shopout, while qty 3 with num 3 gives 6 > 5
                // and so ShopLimit.
                if (qty >= shopLimit)
                {
                    return "Activity_Shopout";
                }

                if (qty + num > shopLimit)
                {
                    return "Activity_ShopLimit";
                }
            }

            //扩展商店限购检测
            string result = theme.CheckShopLimitExt(no);
            // Any non-null result from the extended limit test is returned as is.
            if (result != null)
            {
                return result;
            }

            var itemTypes = config.CostItems;
            var itemNums = config.CostNums;
            // CostNums is read with the same index as CostItems, so it needs at least as many
            // entries. Each cost is multiplied by num, and the first failing item ends the check.
            for (int i = 0; i < itemTypes.Length; i++)
            {
                result = role.CheckCostX(itemTypes[i], itemNums[i] * num);
                if (result != null)
                {
                    return result;
                }
            }

            return role.CheckBonus(config.GetFinalBonusInfos());
        }

        #region  领取
        /// <summary>
        /// Free-reward claim for tier no. An already claimed tier is refused before the config is
        /// looked up. A missing config gives string.Empty, and a locked tier gives
        /// Activity_NotFinish.
        /// </summary>
        public static string CheckBonusFree(this ThemeComponent self, Role role, int themeId, int no)
        {
            var theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }
            if (!(theme is IFreeRewardable))
            {
                return string.Empty;  
            }
            if (theme.IsFreeBonused(no))
            {
                return "Activity_Bonused";
            }

            var config = theme.GetConfig(no);
            if (config == null)
            {
                return string.Empty;
            }

            if (!config.IsUnlock(role, theme))
            {
                return "Activity_NotFinish";
            }

            return null;
        }

        /// <summary>
        /// Passes a null list, which puts the overload below into first-match mode. It returns
        /// role.CheckBonus for the first claimable tier.
        /// </summary>
        public static string CheckBonus(this ThemeComponent self, Role role, int themeId)
        {
            List<int> result = null;
            return self.CheckBonus(role, themeId, ref result);
        }

        /// <summary>
        /// With a null result, the check stops at the first claimable tier and tests whether the
        /// role can receive its bonus. With a list, the check appends every claimable tier and
        /// returns null if any were found.
        /// </summary>
        public static string CheckBonus(this ThemeComponent self, Role role, int themeId, ref List<int> result)
        {
            var theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }
            // Display themes that have a hero drill mapping are refused on this path.
            if (theme is ThemeDisplay && HeroDrillRules.Mapping(theme.ID) != null)
            {
                return "Data_Error";
            }
            if (!(theme is IPlayRewardable))
            {
                return string.Empty;
            }

            // VIP themes keep separate basic and VIP claim flags, so they use their own scan.
            if (theme is ThemeVip themeVip)
            {
                return CheckBonus(role, themeVip, ref result);
            }

            if (theme.IsAllBonused())
            {
                return "Activity_AllBonused";
            }

            int maxNo = theme.GetMaxNo();
            // The scan starts at the index FirstFalse gives for the bonus flags. It skips claimed
            // tiers and stops at the first unfinished one, so only a consecutive run of finished
            // tiers is collected. Example: a start of 3, with tiers 3 and 4 finished and 5 not,
            // collects [3, 4].
            int left = Theme.BonusFlag.FirstFalse(theme, maxNo);
            for (int i = left; i <= maxNo; ++i)
            {
                if (theme.IsBonused(i))
                {
                    continue;
                }
                if (!theme.IsFinish(i))
                {
                    break;
                }
                if (result == null)
                {
                    return role.CheckBonus(theme.GetConfig(i).GetFinalBonusInfos());
                }
                result.Add(i);
            }

            // The result is NoBonus when the list is null here (no claimable tier was reached) or
            // when it is empty.
            if (result == null || result.Count <= 0)
            {
                return "Activity_NoBonus";
            }

            return null;
        }

        /// <summary>
        /// Same scan as the general overload, but the flags depend on VIP state. A non-VIP role
        /// scans BonusFlag and checks the basic bonus. A VIP role scans VipBonusFlag.
        /// </summary>
        private static string CheckBonus(Role role, ThemeVip theme, ref List<int> result)
        {
            if (!theme.IsVip)
            {
                if (theme.IsAllBonused())
                {
                    return "Activity_AllBonused";
                }

                int maxNo = theme.GetMaxNo();
                int left = Theme.BonusFlag.FirstFalse(theme, maxNo);
                for (int i = left; i <= maxNo; ++i)
                {
                    if (theme.IsBonused(i))
                    {
                        continue;
                    }
                    if (!theme.IsFinish(i))
                    {
                        break;
                    }
                    if (result == null)
                    {
                        return role.CheckBonus(theme.GetConfig(i).GetBasicBonusInfo());
                    }
                    result.Add(i);
                }
            }
            else
            {
                if (theme.IsAllVipBonused())
                {
                    return "Activity_AllBonused";
                }

                int maxNo = theme.GetMaxNo();
                int left = Theme.VipBonusFlag.FirstFalse(theme, maxNo);
                for (int i = left; i <= maxNo; ++i)
                {
                    if (theme.IsVipBonused(i))
                    {
                        continue;
                    }
                    if (!theme.IsFinish(i))
                    {
                        break;
                    }
                    if (result == null)
                    {
                        var themeConfig = theme.GetConfig(i);
                        // For a VIP claim, GetVipBonusInfos is used when the tier's basic bonus
                        // was already claimed, and GetBonusInfos is used otherwise.
                        return role.CheckBonus(theme.IsBonused(i) ? themeConfig.GetVipBonusInfos() : themeConfig.GetBonusInfos());
                    }
                    result.Add(i);
                }
            }

            if (result == null || result.Count <= 0)
            {
                return "Activity_NoBonus";
            }

            return null;
        }

        /// <summary>
        /// Single-tier claim. The finish test runs before any type-specific handling, so an
        /// unfinished tier always gets the theme's own GetUnfinishError key.
        /// </summary>
        public static string CheckBonus(this ThemeComponent self, Role role, int themeId, int no)
        {
            var theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }
            if (theme is ThemeDisplay && HeroDrillRules.Mapping(theme.ID) != null)
            {
                return "Data_Error";
            }
            if (!(theme is IPlayRewardable))
            {
                return string.Empty;
            }

            if (!theme.IsFinish(no))
            {
				return theme.GetUnfinishError(no);
            }

            // ThemeVip and ThemeLevelVip return their own verdicts. A welcome-back theme must
            // still be in its startup state, and then falls through to the common claimed test.
            switch (theme)
            {
                case ThemeVip themeVip:
                    return CheckBonus(role, themeVip, no);
                case ThemeWelcomeBackBase themeWelcomeBackBase:
                    if (!themeWelcomeBackBase.IsInStartupState())
                    {
                        return "Activity_Expired";
                    }
                    break;
                case ThemeLevelVip level:
                    return CheckBonus(role, level, no);
            }

            if (theme.IsBonused(no))
            {
                return "Activity_Bonused";
            }
            return role.CheckBonus(theme.GetConfig(no).GetFinalBonusInfos());
        }

        private static string CheckBonus(Role role, ThemeVip theme, int no)
        {
            // Without VIP, a tier whose basic bonus is claimed gives Activity_NoVip2 instead of
            // Activity_Bonused.
            if (!theme.IsVip)
            {
                if (theme.IsBonused(no))
                {
                    return "Activity_NoVip2";
                }
                return role.CheckBonus(theme.GetConfig(no).GetBasicBonusInfo());
            }

            if (theme.IsVipBonused(no))
            {
                return "Activity_Bonused";
            }
            var themeConfig = theme.GetConfig(no);
            // The same choice as the list scan: VIP infos if the basic part was claimed, full
            // infos otherwise.
            var infos = theme.IsBonused(no) ? themeConfig.GetVipBonusInfos() : themeConfig.GetBonusInfos();
            return role.CheckBonus(infos);
        }
        
        /// <summary>
        /// The first entry in GetConfigs' enumeration order that qualifies decides the result. If
        /// no entry qualifies, the result is Activity_Bonused.
        /// </summary>
        private static string CheckBonus(Role role, ThemeLevelVip levelVip, int no)
        {
            // 这里主要判断指定商品红点给免费档。如果对应的免费档有奖励且红点可领,则判断遍历主题下所有指定商品,取出其中优先级最高的指向的该档位配置(如果没有指定过则为免费档),返回配置,刷新红点
            var themeConfigs = levelVip.GetConfigs();
            var config = levelVip.GetConfig();
            var category = config.GetCategory2<ThemeConfigCategory>();
            foreach (var configPair in themeConfigs)
            {
                // 免费档但对应档位有可领奖励
                if (configPair.Value.No == 0 && !levelVip.IsBonused(no))
                {
                    return role.CheckBonus(category.GetConfig(no).GetBonusInfos());
                }
                
                // 指定商品中找到对应档位没领的配置
                if (levelVip.IsGroupVip(configPair.Value.No) && !levelVip.IsVipBonused(levelVip.GetLevelVipNo(configPair.Value.No, no)))
                {
                    // The config is looked up by tier no and by the group entry's No, which is not
                    // necessarily the free tier config.
                    var themeConfig = category.GetConfig(no, configPair.Value.No);
                    return role.CheckBonus(themeConfig.GetBonusInfos());
                }
            }

            return "Activity_Bonused";
        }

        #endregion

        #region  任务奖励
        /// <summary>
        /// The finish test comes before the claimed test, so an unfinished task reports NotFinish
        /// even if it is flagged.
        /// </summary>
        public static string CheckBonusTask(this ThemeComponent self, Role role, int themeId, int taskId)
        {
            var theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }
            if (!theme.IsTaskFinish(taskId))
            {
                return "Activity_NotFinish";
            }
            if (theme.IsTaskBonused(taskId))
            {
                return "Activity_Bonused";
            }
            // The final verdict is whether the role can receive the task's bonus.
            return role.CheckBonus(theme.GetTaskConfig(taskId).GetBonusInfos());;
        }

        /// <summary>
        /// Collects the bonuses of every task in the group that is not free, not yet claimed and
        /// finished. If nothing is collected, which includes a group with no tasks, the result is
        /// Activity_NotFinish.
        /// </summary>
        public static string CheckBonusGroupTasks(this ThemeComponent self, Role role, int themeId, int group)
        {
            var theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }
            var bonus = BonusInfos.Create();
            var tasks = theme.GetTaskCategory().GetTasks(group);
            if (tasks != null)
            {
                foreach (var task in tasks)
                {
                    if (!task.IsFree && !theme.IsTaskBonused(task.Id) && theme.IsTaskFinish(task.Id))
                    {
                        bonus.Add(task.GetBonusInfos());
                    }
                }
            }
            if (bonus.IsEmpty)
            {
                return "Activity_NotFinish";
            }
            return role.CheckBonus(bonus.Export());
        }

        /// <summary>
        /// Same aggregation as the group variant, but over every task of the theme keyed by task
        /// id.
        /// </summary>
        public static string CheckBonusTasks(this ThemeComponent self, Role role, int themeId)
        {
            var theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }
            var bonus = BonusInfos.Create();
            var tasks = theme.GetTasks();
            if (tasks != null)
            {
                foreach (var item in tasks)
                {
                    if (!item.Value.IsFree && !theme.IsTaskBonused(item.Key) && theme.IsTaskFinish(item.Key))
                    {
                        bonus.Add(item.Value.GetBonusInfos());
                    }
                }
            }
            if (bonus.IsEmpty)
            {
                return "Activity_NotFinish";
            }

            return role.CheckBonus(bonus.Export());
        }
        #endregion

        /// <summary>
        /// The use costs count units of the theme config's item.
        /// </summary>
        public static string CheckRushUse(this ThemeComponent self, Role role, Theme theme, int count)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            var config = theme.GetConfig();
            return role.CheckCostX(config.GetItem(), count);
        }

        //购买积分
        public static string CheckBuyScore(this ThemeComponent self, Role role, Theme theme, int num)
        {
            // Diamonds top up the score to reach num tiers beyond the current one.
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            // Allowed only when EndTime is at most 259200 units of DateMgr.Game.Now away, so it is
            // refused earlier in the theme.
            if (theme.EndTime - DateMgr.Game.Now > 259200)
            {
                return "Data_Error";
            }
            // no becomes the key of the first config whose Cond is above the score. If the score
            // already meets every Cond, no stays 0.
            int no = 0;
            int score = theme.ProgValue;
            var configs = theme.GetConfigs();
            foreach (var pair in configs)
            {
                if (score < pair.Value.Cond)
                {
                    no = pair.Key;
                    break;
                }
            }
            // Example: keys 1..5 with Cond 100..500 and a score of 150 give no = 2. With num 2 the
            // target is tier 3 with Cond 300, so 150 diamonds are needed.
            var theConfig = theme.GetConfig(no + num - 1);
            // A missing target tier, or one whose Cond is already reached, is rejected with
            // string.Empty.
            if (theConfig == null || score >= theConfig.Cond)
            {
                return string.Empty;
            }
            var needToAdd = theConfig.Cond - score;
            if (!role.CheckDiamond(needToAdd))
            {
                return "NotEnough_Diamond";
            }
            return null;
        }

        /// <summary>
        /// Like CheckBuyScore, but it walks group 0 of the theme's category and picks the first
        /// tier that IsFinish reports unfinished, rather than comparing Cond.
        /// </summary>
        public static string CheckBuyLevelScore(this ThemeComponent self, Role role, Theme theme, int num)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            if (theme.EndTime - DateMgr.Game.Now > 259200)
            {
                return "Data_Error";
            }

            int no = 0;
            int score = theme.ProgValue;
            var configsKey = theme.GetConfigs().Keys;
            var category = theme.GetConfig().GetCategory2<ThemeConfigCategory>();
            var configs = category.GetConfigs(0);
            foreach (var pair in configs)
            {
                if (!theme.IsFinish(pair.Value.No))
                {
                    no = pair.Value.No;
                    break;
                }
            }
            // The target tier is looked up in group 0 as no + num - 1.
            var theConfig = category.GetConfig(no + num - 1, 0);
            if (theConfig == null || score >= theConfig.Cond)
            {
                return string.Empty;
            }

            //购买关卡积分花费（当前积分-购买目标关卡积分）/2 花费
            var needToAdd = (theConfig.Cond - score) / 2;
            // The halving uses integer division, so odd gaps round down. For example, Cond 301 and
            // score 100 give 201 / 2 = 100 diamonds.
            if (!role.CheckDiamond(needToAdd))
            {
                return "NotEnough_Diamond";
            }
            return null;
        }

        /// <summary>
        /// Diamonds buy puzzle items one to one. At most 25 bonuses are counted, and 100 items are
        /// needed per remaining bonus, minus items already held.
        /// </summary>
        public static string CheckBuyPuzzle(this ThemeComponent self, Role role, Theme theme, int num)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            if (theme.EndTime - DateMgr.Game.Now > 259200)
            {
                return "Data_Error";
            }

            int max = 25;
            int count = theme.TotalBonused(max);
            if (count >= max)
            {
                return string.Empty;
            }

            var config = theme.GetConfig();
            // Example: 20 claimed and 150 items held give (25 - 20) * 100 - 150 = 350. num 400 is
            // rejected, and num 300 needs 300 diamonds.
            int need = (max - count) * 100 - role.GetItemNum(config.GetItem());
            if (need <= 0 || num > need)
            {
                return string.Empty;
            }

            if (!role.CheckDiamond(num))
            {
                return "NotEnough_Diamond";
            }
            return null;
        }
        #endregion

#region 端游相关
        //任意档位都可以抽1、10
        public static string CheckHeroDraw(this ThemeComponent self, Role role, ThemeHeroDraw theme, int times)
        {
            // Only 1 or 10 draws are accepted, and any other count is rejected with string.Empty.
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            switch (times)
            {
                case 1:
                case 10:
                {
                    // A full hero bag blocks every draw count.
                    if (role.UnitContainer.GetHerosCount() >= role.GetHeroBagLimit())
                    {
                        return "Unit_HeroBagFull";
                    }

                    // A single draw passes here without any cost test when FreeDraw is false.
                    if (times == 1 && !theme.FreeDraw)
                    {
                        return null;
                    }

                    var config = theme.GetConfig();
                    // Draw items are tested first. If they are short, diamonds at 270 per draw may
                    // cover the cost, but only while times does not exceed the remaining draw
                    // count. For 10 draws that is 2700 diamonds.
                    string result = role.CheckCostX(config.GetItem(), times);
                    if (result != null)
                    {
                        if (times > theme.GetLeftDrawTimes())
                        {
                            return result;
                        }

                        int diamond = times * 270;
                        if (!role.CheckDiamond(diamond))
                        {
                            return "NotEnough_Diamond";
                        }
                    }

                    return null;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// ProgValue holds the highest cleared chapter No. A chapter up to it is a replay, and
        /// needs Repeat. A later chapter must be exactly the next config and must be past its
        /// unlock delay.
        /// </summary>
        public static string CheckHeroBattle(this ThemeComponent self, Role role, ThemeHeroPlay theme, int no)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            var config = theme.GetConfig();
            var category = config.GetCategory2<ThemeChapterConfigCategory>();
            var drillConfig = category.GetConfig(no);
            if (drillConfig == null)
            {
                return string.Empty;
            }

            // The hero drill team must have at least one guard.
            var TeamEns = role.GetTeam(TeamType.HeroDrill);
            if (TeamEns == null || TeamEns.GetGuardCount() <= 0)
            {
                return "Team_Cant_Empty";
            }

            int maxNo = theme.ProgValue;
            bool finished = maxNo >= no;
            if (finished)
            {
                if (!drillConfig.Repeat)
                {
                    return "Activity_NoRepeatChapter";
                }
            }
            else
            {
                var nextConfig = category.GetNextConfig(maxNo);
                if (nextConfig != drillConfig)
                {
                    return string.Empty;
                }

                int delayTime = category.GetUnlockDelay(drillConfig.Chapter);
                // The unlock delay is measured from the theme's StartTime.
                if (delayTime > 0 && DateMgr.Game.Now < theme.StartTime + delayTime)
                {
                    return string.Empty;
                }
            }

            int costItem = config.GetCostItem();
            // When a cost item is configured, one unit is needed per battle.
            if (costItem > 0)
            {
                return role.CheckCostX(costItem, 1);
            }
            return null;
        }

        /// <summary>
        /// Sweeping is allowed only on cleared chapters that are repeatable, and costs times units
        /// of the cost item.
        /// </summary>
        public static string CheckQuickHeroBattle(this ThemeComponent self, Role role, ThemeHeroPlay theme, int no, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            if (times <= 0 || no > theme.ProgValue)
            {
                return string.Empty;
            }

            var config = theme.GetConfig();
            var category = config.GetCategory2<ThemeChapterConfigCategory>();
            var drillConfig = category.GetConfig(no);
            if (drillConfig == null)
            {
                return string.Empty;
            }

            if (!drillConfig.Repeat)
            {
                return "Activity_NoRepeatChapter";
            }

            int costItem = config.GetCostItem();
            if (costItem > 0)
            {
                return role.CheckCostX(costItem, times);
            }
            return null;
        }

        public static string CheckRankThumb(this ThemeComponent self, Role role, Theme theme)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            // A positive ProgValue means the action was already done in this theme.
            if (theme.ProgValue > 0)
            {
                return "Rank_Worshiped_Players";
            }
            return null;
        }

        public static string CheckSetWishDraw(this ThemeComponent self, Role role, Theme theme, int wish)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            // The wish id must exist in the theme's hero config.
            if (!WishDrawHeroConfigCategory.Instance.Exists(theme.ID, wish))
            {
                // 在带有跨设备同步功能的客户端中，玩家可能发生跨平台的操作。比如一个玩家在PC设置了wish，之前未在backup同步，然后换到手机设置wish，会下发部分无效数据，客户端导致错误数据覆盖。这里不做提示。
                return "Data_Error";
            }
            return null;
        }

        /// <summary>
        /// ProgValue holds the current wish. It must exist in the hero config and have a prop pool
        /// at index 0 before the draw and cost rules shared with CheckHeroDraw apply.
        /// </summary>
        public static string CheckWishDraw(this ThemeComponent self, Role role, ThemeWishDraw theme, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            switch (times)
            {
                case 1:
                case 10:
                {
                    if (!WishDrawHeroConfigCategory.Instance.Exists(theme.ID, theme.ProgValue))
                    {
                        return "Data_Error";
                    }
                    if (WishDrawPropConfigCategory.Instance.GetPool(theme.ID, theme.ProgValue, 0) == null)
                    {
                        return "Data_Error";
                    }

                    if (role.UnitContainer.GetHerosCount() >= role.GetHeroBagLimit())
                    {
                        return "Unit_HeroBagFull";
                    }

                    if (times == 1 && !theme.FreeDraw)
                    {
                        return null;
                    }

                    var config = theme.GetConfig();
                    string result = role.CheckCostX(config.GetItem(), times);
                    if (result != null)
                    {
                        if (times > theme.GetLeftDrawTimes())
                        {
                            return result;
                        }

                        int diamond = times * 270;
                        if (!role.CheckDiamond(diamond))
                        {
                            return "NotEnough_Diamond";
                        }
                    }

                    return null;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// times is a milestone key of the draw-times config. Only WishDrawSealedWeapon themes
        /// qualify, and a claimed milestone is refused before the finish test.
        /// </summary>
        public static string CheckGetWishDrawTimesReward(this ThemeComponent self, Role role, Theme theme, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            if (!WishDrawTimesConfigCategory.Instance.Exists(theme.ID, times))
            {
                return "Data_Error";
            }

            var config = theme.GetConfig();
            if (config.ThemeId != (int)ThemeType.WishDrawSealedWeapon)
            {
                return "Data_Error";
            }

            if (theme.IsBonused(times))
            {
                return "Activity_Bonused";
            }
            if (!theme.IsFinish(times))
            {
                return "Activity_NotFinish";
            }

            return null;
        }

        /// <summary>
        /// Skin-trial themes, which have a hero drill mapping, must pass the trial condition test
        /// and are never treated as finished, so the repeat rule does not apply to them.
        /// </summary>
        public static string CheckDisplayBattle(this ThemeComponent self, Role role, ThemeDisplay theme, int cond)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            bool IsSkinTrial = HeroDrillRules.Mapping(theme.ID) != null;
            if (IsSkinTrial && !HeroDrillRules.IsSkinTrialCondition(theme, cond))
            {
                return "Data_Error";
            }

            var config = theme.GetConfig();
            var category = config.GetCategory2<ThemeChapterConfigCategory>();
            var drillConfig = category.GetConfig(cond);
            if (drillConfig == null)
            {
                return string.Empty;
            }

            int maxNo = theme.ProgValue;
            bool finished = !IsSkinTrial ? ThemeDisplay.FinishFlag.Check(theme, cond) : false;
            if (finished && !drillConfig.Repeat)
            {
                return "Activity_NoRepeatChapter";
            }

            // The unlock delay from the theme StartTime is applied to replays as well as new
            // chapters.
            int delayTime = category.GetUnlockDelay(drillConfig.Chapter);
            if (delayTime > 0 && DateMgr.Game.Now < theme.StartTime + delayTime)
            {
                return string.Empty;
            }

            return null;
        }

        /// <summary>
        /// Skin-trial themes are refused. Otherwise the tier only needs to have a bonus.
        /// </summary>
        public static string CheckGetDisplayReward(this ThemeComponent self, Role role, Theme theme, int no)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            if (HeroDrillRules.Mapping(theme.ID) != null)
            {
                return "Data_Error";
            }

            if (!theme.HasBonus(no))
            {
                return "Data_Error";
            }

            return null;
        }

        public static string CheckSetFavorPass(this ThemeComponent self, Theme theme, int index)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            // index must lie in [0, MaxLoops) of the theme category. For example, with MaxLoops 3
            // only 0, 1 and 2 pass.
            if (index < 0 || index >= theme.GetCategory().MaxLoops)
            {
                return "Data_Error";
            }

            // The choice can be set only before the player has joined the theme.
            if (!theme.DidNotJoin())
            {
                return "Theme_Favor_Pass_Bonused";
            }

            return null;
        }

        /// <summary>
        /// Applies the same range and not-joined rules as CheckSetFavorPass, with the same keys.
        /// </summary>
        public static string CheckSetFavorHeroGrade(this ThemeComponent self, Theme theme, int index)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            if (index < 0 || index >= theme.GetCategory().MaxLoops)
            {
                return "Data_Error";
            }

            if (!theme.DidNotJoin())
            {
                return "Theme_Favor_Pass_Bonused";
            }

            return null;
        }

        #region 红包
        public static string CheckRedPacketSend(this ThemeComponent self, Role role, Theme theme, int packetId, int rangeId)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            // rangeId 3 requires the role to belong to a legion.
            if (rangeId == 3 && string.IsNullOrEmpty(role.Legion.Guid))
            {
                return "Legion_NotJoin";
            }

            // packetId is checked as an item cost of one unit.
            if (!role.CheckCost(packetId, 1))
            {
                return "NotEnough_Item";
            }

            return null;
        }

        public static string CheckRedPacketReward(this ThemeComponent self, Role role, Theme theme)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            // The daily receive count is capped. Once 10 are recorded, further receives that day
            // give Data_Error.
            if (role.Daily.RedPacketDailyTimes >= 10)
            {
                return "Data_Error";
            }

            return null;
        }
        #endregion
#endregion
    }
}
