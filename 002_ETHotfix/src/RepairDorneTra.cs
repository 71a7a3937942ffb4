/*
 * Applies one-time data repairs to a Role when Execute is called. Each public Repair method first
 * calls SerProfile.TrySetFixed with the key it receives, and it goes on only when that call
 * returns true, so the key decides whether a repair runs. The keys are the integer constants
 * below. Several of these methods are also called from RepairJalleRo and RepairWelsaRix with other
 * key numbers. The repairs refresh branch shops, rebuild hero spirit plans with refunds, clamp or
 * re-rank theme and tower progress, clear claim flags, and mail compensation computed from config
 * tables and the player's history.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ETModel;
using ETHotfix;
using Supper.Core;

namespace ETHotfix
{
    public static class RepairDorneTra
    {
        public const int KeyExample = 0; //表明是一个已修复的key
        /// <summary>
        /// Keys only need to be unique within this class; RepairJalleRo and RepairWelsaRix keep
        /// their own numbering and reuse the same shared repair methods under different keys.
        /// </summary>
        public const int RefreshZoneCupShop20260203 = 25;
        public const int RefreshRaceShop20260205 = 26;
        public const int RefreshHeroSpirit=27;
        public const int RefreshGodFallShop20260211=28;
        public const int UnitEmblem = 29;
        public const int UnitEmblem2 = 30;
        public const int UnitEmblem3 = 31;
        public const int UnitEmblem4 = 32;
        public const int RefreshThemeBoss = 33;
        public const int RefreshHero14004 = 34;
        public const int RefreshTeam260326 = 35;
        public const int RefreshThemeDamage = 36;
        public const int RefreshTrialTowerLevel = 37;
        public const int RepairCollectionAndCastleSkillKey = 38;
        public const int RepairDrawScoreReward = 39;
        public const int RepairAnniversaryGameTargetClaim = 40;
        public const int RepairJobTrialBoxKey = 41;
        public const int RepairActivityExceptionCompensationKey = 42;

        /// <summary>
        /// These are localization keys, not display text: RepairDrawScoreRewardMail passes them
        /// through Mail.Localize to build the mail title and body.
        /// </summary>
        public const string Mail_RepairDrawScoreRewardMailTitle = "Mail_RepairDrawScoreRewardMailTitle";
        public const string Mail_RepairDrawScoreRewardMailContent = "Mail_RepairDrawScoreRewardMailContent";


        /// <summary>
        /// 执行所有本人该做的修复
        /// </summary>
        /// <param name="self"></param>
        public static void Execute(Role self)
        {
            //这里执行为自己发生的更新
            RepairRefreshZoneCupShop(self,RefreshZoneCupShop20260203);
            RepairRefreshRaceShop(self,RefreshRaceShop20260205);
            RepairRefreshHeroSpirit(self, RefreshHeroSpirit);
            RepairRefreshGodFallShop(self, RefreshGodFallShop20260211);
            RepairRenmeDor.RepairUnitEmblem(self, UnitEmblem);
            RepairRenmeDor.RepairUnitEmblem2(self, UnitEmblem2);
            RepairRenmeDor.RepairUnitEmblem3(self, UnitEmblem3);
            RepairRenmeDor.RepairUnitEmblem4(self, UnitEmblem4);
            RepairThemeBossDamage(self, RefreshThemeBoss);
            RepairHero14004(self, RefreshHero14004);
            RepairThemeDamage(self, RefreshThemeDamage);
            RepairRefreshTrialTowerLevel(self, RefreshTrialTowerLevel);
            RepairRenmeDor.RepairCollectionAndCastleSkill(self, RepairCollectionAndCastleSkillKey);
            RepairDrawScoreRewardMail(self, RepairDrawScoreReward);
            RepairAnniversaryGameTargetClaimStatus(self, RepairAnniversaryGameTargetClaim);
            // The mail title and body are parameters, so the shared RepairJobTrialBox can be
            // called with the same text under other keys from RepairJalleRo and RepairWelsaRix.
            RepairJobTrialBox(self, RepairJobTrialBoxKey, "英魂大陆奖励补发", "根据历史英魂大陆层级箱子奖励补发，您未领取的奖励已经打包发送，请及时查收！");
            RepairActivityExceptionCompensation(self, RepairActivityExceptionCompensationKey);
        }

        public static  void RepairExample(Role self, int key)
        {
            // A repair with no body: it only passes the key to TrySetFixed.
            self.SerProfile.TrySetFixed(key);
        }


        /// <summary>
        /// 运营系统:
        ///  游戏商店:竞技支线商店没有配置物品数量和价格的需要刷新
        /// </summary>
        /// <param name="self"></param>
        public static void RepairRefreshRaceShop(Role self, int key)
        {
            // The gate comes first, so every early return after it (feature locked, shop missing)
            // happens after TrySetFixed has already accepted this key.
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }

            if (self.IsUnlock(EUnlockType.竞技支线开启))
            {
                //刷新商品
                PlayShop shop = self.Shops.Get((int)EPlayShop.竞技支线);
                if (shop is null)
                {
                    return;
                }
                // The goods are refreshed only when the unlock is reached and the shop object
                // exists; a locked player gets no refresh from this key.
                shop.RefreshShopGood();
            }
        }

        /// <summary>
        /// Same gated refresh as RepairRefreshRaceShop, applied to the shop type and unlock named
        /// below.
        /// </summary>
        public static void RepairRefreshZoneCupShop(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }

            if (self.IsUnlock(EUnlockType.异域杯赛支线活动商店))
            {
                //刷新商品
                PlayShop shop = self.Shops.Get((int)EPlayShop.异域杯赛支线活动商店);
                if (shop is null)
                {
                    return;
                }
                shop.RefreshShopGood();
            }
        }

        /// <summary>
        /// Same gated refresh as RepairRefreshRaceShop, applied to the shop type and unlock named
        /// below.
        /// </summary>
        public static void RepairRefreshGodFallShop(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }

            if (self.IsUnlock(EUnlockType.神陨支线商店))
            {
                //刷新商品
                PlayShop shop = self.Shops.Get((int)EPlayShop.神陨支线商店);
                if (shop is null)
                {
                    return;
                }
                shop.RefreshShopGood();
            }
        }

        /// <summary>
        /// 修复英雄之魂
        /// </summary>
        /// <param name="self"></param>
        public static void RepairRefreshHeroSpirit(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }

            if (!self.IsUnlock(EUnlockType.英雄之魂修复))
            {
                return;
            }

            // repairInfo gathers one "[方案N]|count" entry per faulty plan for the final log;
            // isSelfRepair records whether the plan currently in use was one of them.
            string repairInfo = string.Empty;
            int totalRepairCount = 0;
            bool isSelfRepair = false;
            //检测每个方案的道具
            for (int plan = 0; plan < 4; plan++)
            {
                //计算当前的方案中的道具库存
                Dictionary<int, int> hasItems = new Dictionary<int, int>();
                // Plans 0 to 3 are checked independently. hasItems is rebuilt for each plan as the
                // item totals that the plan's nodes should have consumed.
                var all = HeroSpiritConfigCategory.Instance.GetAll();
                //遍历之魂不重复
                for (int k = 0; k < all.Length; k++)
                {
                    // Skill nodes are left out of the expected totals, but the reset pass further
                    // down does not skip them.
                    var item = all[k] as HeroSpiritConfig;
                    
                    // 非技能节点
                    if (!item.IsSkill())
                    {
                        //获取当前方案的之魂节点
                        int ensId = HeroSpiritEns.GetEnsId(plan, item.Id);
                        // The node is looked up by an id built from both plan and config id, so
                        // each plan is checked against its own nodes.
                        HeroSpiritEns ens = self.HeroSpiritContainer.Get(ensId);
                        
                        //每个星级对应1份材料
                        int matCounts = 0;
                        // A node's expected consumption is one unit for being active plus one per
                        // star; a missing node counts as zero.
                        if (ens != null)
                        {
                            //已解锁增加一份
                            if (ens.IsActive)
                            {
                                matCounts++;
                            }
                            //星级赠送
                            matCounts += ens.Star;
                        }
                     
                        //有材料的计算
                        if (matCounts > 0)
                        {
                            //每个一星材料+1
                            for (int j = 0; j < item.Needs.Length; j++)
                            {
                                //得到材料所需要的id,该id对应的物品数量+1
                                int needId = item.Needs[j];
                                if (!hasItems.ContainsKey(needId))
                                {
                                    hasItems[needId] = 0;
                                }

                                // Example: an active node at Star 2 with Needs {a, b} adds 3 to
                                // both a and b. An id listed twice in Needs is added twice.
                                hasItems[needId] += matCounts;
                            }
                        }
                    }
                }
                //计算道具出错的
                int planRepairCount = 0;
                var planItems = self.HeroSpiritInfo.GetPlanItems(plan);
                // Only ids present in the expected totals are compared, and each differing id
                // counts as one mismatch (for example expected 3, recorded 5). Ids recorded in the
                // plan but absent from hasItems are never compared.
                foreach (var kv in hasItems)
                {
                    var id = kv.Key;
                    var hasCount = kv.Value;
                    // A null plan record or an id that is missing from it reads as 0.
                    int planHasCount = planItems?.QueryInt(id.ToString(),0)??0;
                    if (planHasCount != hasCount)
                    {
                        planRepairCount++;
                    }
                }
                totalRepairCount += planRepairCount;
                // Any mismatch resets the whole plan rather than correcting individual items.
                if (planRepairCount > 0)
                {
                    //有问题，设置为0。
                    repairInfo += $"[方案{plan + 1}]|{planRepairCount} ";
                    //对于自己，做一次物品退款
                    if (plan == self.HeroSpiritInfo.Plan)
                    {
                        // Only the plan in use is refunded. Each numeric key in its stored items
                        // is given back at its recorded count, so the refund uses the recorded
                        // amounts, not the expected ones.
                        var planBag = self.HeroSpiritInfo.GetPlanItems(plan);

                        foreach (var itemKey in planBag.Keys)
                        {
                            if (int.TryParse(itemKey, out int id))
                            {
                                int planHasCount = planBag.QueryInt(itemKey, 0);
                                self.GiveBonus(id, planHasCount, "GM");               
                            }
                        }
                    }
                    //对于每一个之魂，尝试清理数据
                    for (int j = 0; j < all.Length; j++)
                    {
                        // This pass walks every config, skill nodes included, and touches only
                        // active nodes. Wish nodes stay in the container with star and activation
                        // cleared; all other active nodes are removed.
                        var item = all[j] as HeroSpiritConfig;
                        //获取当前方案的之魂节点
                        int ensId = HeroSpiritEns.GetEnsId(plan, item.Id);
                        HeroSpiritEns ens = self.HeroSpiritContainer.Get(ensId);
                        //已经解锁或者升星的对象
                        if (ens is not null && ens.IsActive)
                        {
                            //对策划设置的之魂需要额外的数据处理。
                            if (ens.IsWish)
                            {
                                ens.Star = 0;
                                ens.IsActive = false;
                                //刷新数据
                                ens.AfterEnsRefresh();
                            }
                            else
                            {
                                //所有者不为自己，直接移除
                                self.HeroSpiritContainer.Remove(ensId);
                            }
                          
                        }
                    }
                    // The plan's recorded item use is cleared after its nodes are reset, so nodes
                    // and item records both start from zero.
                    self.HeroSpiritInfo.ClearPlanItemsUse(plan);
                    //同步其他结构数据
                    if (plan == self.HeroSpiritInfo.Plan)
                    {
                        isSelfRepair = true;
                        //刷新数据
                        if (self.CultivateData.Groups != null)
                        {
                            self.CultivateData.RefreshHeroSpirit();
                            self.AddExtraMessage(11, 46);
                        }
                        //刷新排名信息
                        int newMaxachieve = self.HeroSpiritContainer.GetTotalAchieve(plan);
                        if(self.HeroSpiritInfo.MaxAchieve > newMaxachieve)
                        {
                            self.HeroSpiritInfo.MaxAchieve = newMaxachieve;
                            Api.Rank.TryInsertAsync(1019, self.Guid, self.HeroSpiritInfo.MaxAchieve);
                        }
                    }
                }
            }
            
            if (totalRepairCount > 0)
            {
                // A log line is written only when at least one plan had a mismatch.
                self.LogInfo($"英魂录总修复数量{totalRepairCount}, 是否有使用方案|{isSelfRepair}: " + repairInfo);
            }
        }

        public static void RepairThemeBossDamage(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }

            //团队试炼的主题配置id
            int team_theme_id = 3049;
            // Stored boss damage for theme config 3049 is capped at 8500000000. Values at or below
            // the cap, or a player without that theme, are left unchanged; for example, 9000000000
            // becomes 8500000000.
            var theme = self.GetTheme<ThemeBoss>(team_theme_id);
            if (theme is null || theme.BossDamage <= 8500000000L)
            {
                return;
            }
            theme.BossDamage = 8500000000L;
        }

        
        public static void RepairHero14004(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }

            int heroId = 14004;
            var hero = self.UnitContainer.GetUnitByClassId(heroId);
            // Only a unit of class 14004 whose quality is above 5 gets compensation. A player
            // without that unit gets no mail.
            if (hero == null || hero.Quality.IsQualitySmallerOrEqual(5))
            {
                return;
            }

            // The mail holds 1500 of the 钻石 item plus a 珍稀碎片 amount chosen by quality: 20 for 橙卡4,
            // 15 for 红钻1, and 10 otherwise.
            int diamond = 1500;
            int subsoil = 10;
            if (hero.Quality.Equals((int)EQuality.橙卡4))
            {
                subsoil = 20;
            }
            else if (hero.Quality.Equals((int)EQuality.红钻1))
            {
                subsoil = 15;
            }
            string title = "英雄平衡性调整补偿";
            string content = "您好！非常感谢您长期以来对英雄「符文猎手」的培养与支持。针对本次停服维护后「符文猎手」的技能平衡性调整，为弥补调整给高星培养带来的影响，我们特为您准备了专项补偿，以此回馈您的陪伴与理解。"+
                         "\n<color=#00000000>空格</color>补偿已为您发放至邮件附件，请您查收。" +
                         "\n<color=#00000000>空格</color>感谢您的理解与支持，祝您游戏愉快！";

            // The array passed to BonusInfo.Export is laid out as item type, amount pairs.
            Mail mail = Mail.Personal.Create(title, content)
                             .SetAttach(BonusInfo.Export(new int[] {
             (int)EItemType.钻石,diamond,
             (int)EItemType.珍稀碎片,subsoil 
                             }), "GM")
                             .SetType((int)EMailType.Normal);

            //赠送奖励
            MailComponentSystem.Post(mail, self.Guid);
        }

        /// <summary>
        /// 重新插入主题伤害排行
        /// </summary>
        public static void RepairThemeDamage(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }

            int themeId = 1124;
            // Both the theme handler (for its RankDate) and the player's ThemeKuroshio data (for
            // ProgLong2) must exist. The stored progress is re-inserted into the rank as it is;
            // nothing is recalculated.
            Theme_Kuroshio handler = SingleComponent<ThemeComponent>.Instance?.GetHandler<Theme_Kuroshio>(themeId);
            if (handler == null)
            {
                return;
            }

            var theme = self.GetTheme<ThemeKuroshio>(themeId);
            if (theme is null)
            {
                return;
            }

            var themeComponent = SingleComponent<ThemeComponent>.Instance;
            if (themeComponent is null)
            {
                return;
            }
            themeComponent.TryInsertRank(self, theme, theme.ProgLong2, handler.RankDate);
        }

        public static void RepairRefreshTrialTowerLevel(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }

            // Single and All levels are checked separately, so each one is reset only if it is
            // past the limit by itself.
            RepairTrialTowerLevel(self, true);
            RepairTrialTowerLevel(self, false);
        }

        private static void RepairTrialTowerLevel(Role self, bool isSingle)
        {
            int oldLevel = isSingle ? self.TrialTowerInfo.SingleLevel : self.TrialTowerInfo.AllLevel;
            // Example: oldLevel 30099 divides to 300 and is kept, while 30105 divides to 301 and
            // is set to 300 and 12. The log shows that new value as 30012.
            if (oldLevel / 100 < 301)
            {
                return;
            }

            int newLevel = 30012;
            self.TrialTowerInfo.SetLevel(isSingle, 300, 12);
            self.LogInfo($"{self.Guid}:RepairRefreshTrialTowerLevel {(isSingle ? "Single" : "All")} {oldLevel}->{newLevel}");
        }

        /// <summary>
        /// 按历史抽卡次数补发抽卡积分奖励
        /// </summary>
        public static void RepairDrawScoreRewardMail(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }

            int totalTimes = self.DrawInfo.TotalNormalTimes;
            if (totalTimes <= 0)
            {
                return;
            }

            // The highest config's Score counts as one full cycle, and rounds is the number of
            // whole cycles the normal draws cover. Example: 250 draws with a max Score of 100 give
            // rounds 2, and the remaining 50 draws are ignored.
            DrawScoreConfig maxConfig = DrawScoreConfigCategory.Instance.GetMax();
            if (maxConfig is null || maxConfig.Score <= 0)
            {
                return;
            }

            int score = maxConfig.Score;
            int rounds = totalTimes / score;
            if (rounds <= 0)
            {
                return;
            }

            var all = DrawScoreConfigCategory.Instance.GetAll();
            if (all == null || all.Length == 0)
            {
                return;
            }

            //合并相同物品的数量
            Dictionary<(ItemType, int), long> totals = new Dictionary<(ItemType, int), long>();
            foreach (var config in all)
            {
                List<BonusInfo> bonuses = config.GetBonusInfos();
                if (bonuses == null)
                {
                    continue;
                }

                foreach (var bonus in bonuses)
                {
                    var bonusKey = (bonus.Type, bonus.ClassId);
                    if (totals.TryGetValue(bonusKey, out long amount))
                    {
                        totals[bonusKey] = amount + (long)bonus.Amount * rounds;
                    }
                    else
                    {
                        totals[bonusKey] = (long)bonus.Amount * rounds;
                    }
                }
            }

            List<BonusInfo> bonusList = new List<BonusInfo>();
            foreach (var kv in totals)
            {
                bonusList.Add(BonusInfo.Build(kv.Key.Item1, (int)kv.Value, kv.Key.Item2, 0L, 0f));
            }

            if (bonusList.Count > 0)
            {
                MailComponentSystem.Post(Mail.Personal.Create(
                    Mail.Localize(Mail_RepairDrawScoreRewardMailTitle),
                    Mail.Localize(Mail_RepairDrawScoreRewardMailContent))
                    .SetAttach(bonusList, "抽卡积分奖励"), self.Guid);
            }
            // UseDrawScore grows by rounds * score (200 in the example) whether or not a mail was
            // sent.
            self.DrawInfo.UseDrawScore += rounds * score;
        }

        /// <summary>
        /// 重置周年庆目标的领取状态
        /// </summary>
        public static void RepairAnniversaryGameTargetClaimStatus(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }

            // The theme is looked up by type 227. If the player lacks it, or it is not an
            // AnniversaryGame, nothing is reset. Otherwise every target configured for theme.ID
            // has its bonused flag cleared, whether it was claimed or not.
            var theme = self.GetThemeByType(227) as AnniversaryGame;
            if (theme is not null)
            {
                List<AnniversaryGameTargetConfig> configs = AnniversaryGameTargetConfigCategory.Instance.GetConfigs(theme.ID);
                if (configs != null)
                {
                    foreach (var config in configs)
                    {
                        theme.SetBonused(config.No, false);
                    }
                }
            }
        }

        /// <summary>
        /// 按英魂大陆箱子层级补发奖励
        /// </summary>
        public static void RepairJobTrialBox(Role self, int key, string title, string content)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }

            // Each job from 1 to 4 earns 200 per box, from box 1 up to its box level, capped at
            // MaxId. Example: MaxId 4 and box levels 3, 0, 5, 1 give 3 + 0 + 4 + 1 = 8 boxes, so
            // 1600 is mailed as item 1002.
            int diamond = 0;
            int maxBoxId = JobTrialBox1ConfigCategory.Instance.MaxId;
            for (int job = 1; job <= 4; job++)
            {
                int boxLevel = self.JobTrialInfo.GetBoxLevel(job);
                for (int box = 1; box <= maxBoxId; box++)
                {
                    if (boxLevel < box)
                    {
                        break;
                    }
                    diamond += 200;
                }
            }

            if (diamond > 0)
            {
                MailComponentSystem.Post(Mail.Personal.Create(title, content)
                    .SetAttach(BonusInfo.Export(new int[] { 1002, diamond }), "GM")
                    .SetType((int)EMailType.Normal), self.Guid);
            }
        }

        /// <summary>
        /// 活动异常补偿，只发给在补偿时间段内创建的角色
        /// </summary>
        public static void RepairActivityExceptionCompensation(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }

            long endTime = DateMgr.Game.GetTime("20260809000000", "yyyyMMddHHmmss");
            // startTime is a fixed offset before endTime, and endTime is parsed from a fixed
            // "yyyyMMddHHmmss" string.
            long startTime = endTime - 691200L;
            // A role qualifies only if its CreateDayStartTime is at or after startTime and its
            // CreateTime is before endTime; the two bounds check different creation fields.
            if (self.CreateDayStartTime < startTime || self.CreateTime >= endTime)
            {
                return;
            }

            MailComponentSystem.Post(Mail.Personal.Create("活动异常补偿",
                "由于活动开启异常，部分指挥官未能正常领取活动奖励。对此给大家带来的不便，我们深表歉意。\n目前相关问题已修复。为表达歉意，我们为受到影响的指挥官准备了补偿奖励，请及时领取。")
                .SetAttach(BonusInfo.Export(new int[] { 1002, 800, 1089, 200, 1146, 15 }), "GM")
                .SetType((int)EMailType.Normal), self.Guid);
        }
    }
}
