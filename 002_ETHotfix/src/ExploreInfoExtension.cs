/*
 * Turns elapsed idle time into exploration rewards and hands those rewards to the role. Balance
 * converts wall-clock time into settled seconds, and ExploreUpdate spends them on each enabled
 * config group for the current chapter and level. Update runs the timer math and AddReward/AddItem
 * turn times into items, so rewards pile up in ExploreInfo.Rewards until ExploreBonus grants and
 * clears them. ExploreQuick variants run the same pipeline into a temporary RewardInfos that is
 * granted at once. Per-group progress, BalanceTime and BalanceValue are the state shared between
 * idle settlement and the quick paths.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 探索信息扩展
    /// </summary>
    public static class ExploreInfoExtension
    {
        private static readonly string Mail_BoardPointsFullTitle = ETModel.Mail.Localize("Mail_BoardPointsFullTitle");
        private static readonly string Mail_BoardPointsFullContent = ETModel.Mail.Localize("Mail_BoardPointsFullContent");

        /// <summary>
        /// 是否为空
        /// </summary>
        public static bool IsEmpty(this ExploreInfo self)
        {
            //惰性刷新
            self.Domain.ExploreBalance(true);
            return self.Rewards.Count == 0;
        }

        /// <summary>
        /// 探索结算，强刷时返回是否有收益
        /// </summary>
        public static bool ExploreBalance(this ETModel.Role self, bool force = true)
        {
            // A locked role neither settles nor advances its balance time.
            if (!self.IsUnlock(FunctionUnlockId.EXPLORE))
                return false;
            // Balance(true) persists the new balance time, so the same seconds are not counted
            // twice.
            int second = self.Explore.Balance(true);
            // With force set, ExploreUpdate runs even for 0 seconds, which still re-rolls partial
            // progress through Update; the result is then true whether or not anything was earned.
            if (second > 0 | force)
            {
                self.ExploreUpdate(second);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 系統探索更新
        /// </summary>
        public static void ExploreUpdate(this ETModel.Role self, int second)
        {
            // Only set when a reward was added, so Items is re-exported only when Rewards changed.
            bool changed = false;//有变动
            var info = self.Explore;
            var rewards = info.Rewards;
            try
            {
                // Idle rewards are computed one level behind the profile's battle level (see
                // GetChapterLevel).
                var level = info.GetChapterLevel();
                int chapter = level.chapter, game = level.level;
                // Groups are filtered in this order: disabled, no config for this chapter/level,
                // theme locked or expired, feature locked.
                foreach (var group in ExploreConfigCategory.Instance.GetGroups())
                {
                    if (group.Disable)
                        continue;
                    var config = group.GetConfig(chapter, game);
                    if (config == null)
                        continue;
                    if (config.UnlockTheme > 0)
                    {
                        var prof = self.GetThemeByType(config.UnlockTheme);
                        if (prof == null || prof.IsExpired())
                            continue;
                    }
                    if (config.UnlockFeature > 0 && !self.IsUnlock(config.UnlockFeature))
                        continue;
                    int progress = info.GetProgress(group.Id);
                    // Progress carries the leftover seconds of the last incomplete interval
                    // between calls.
                    var product = self.Update(config, chapter, game, progress, second, true);
                    // Rewards go straight into info.Rewards, the persistent pending pool, not into
                    // the role's bag.
                    if (self.AddReward(config, rewards, ref product))
                        changed = true;
                    // Progress is written back only when it moved, even if AddReward produced
                    // nothing.
                    if (info.GetProgress(group.Id) != product.Progress)
                        info.SetProgress(group.Id, product.Progress);
                }
            }
            catch (Exception e)
            {
                // An exception stops the remaining groups, but rewards and progress already
                // applied stay, and Items is still synced below if anything changed.
                Log.Error(e);
            }
            if (changed)
                info.SyncItems();
        }

        /// <summary>
        /// 收益和关卡时间扩展道具槽
        /// </summary>
        public static void SyncItems(this ExploreInfo self)
        {
            // Reuses the existing DData so it is filled in place; a new one is created only on
            // first use.
            var items = self.Items ?? new DData();
            self.Rewards.Export(items, false);
            self.Items = items;
        }

        /// <summary>
        /// 探索新增收益物品
        /// </summary>
        public static void AddReward(this ExploreInfo self, int classId, int num, bool sync = true)
        {
            // Magic type 0 marks a plain reward. Callers adding several items can pass sync false
            // and call SyncItems once at the end.
            self.Rewards.Add(classId, num, 0);
            if (sync)
                self.SyncItems();
        }

        /// <summary>
        /// 探索奖励
        /// </summary>
        public static void ExploreBonus(this ETModel.Role self)
        {
            ExploreInfo info = self.Explore;
            // Past this accumulated-value threshold, the pending amount of item 1271 is checked
            // against the player's capacity before granting. Example: capacity 100, 80 held, 40
            // pending gives count 20, and 20 RewardBoardPoints are mailed.
            if (info.BalanceValue >= 28800)
            {
                long initial = info.Rewards.GetAmount(1271);
                //存储还剩多少算作收益
                var capacity = self.Player.GetMaxRewardBoardPoints();
                var remain = self.GetItemNum(1271);
                long count = remain + initial - capacity;
                if (count > 0)
                {
                    MailComponentSystem.Post(ETModel.Mail.Personal.Create(Mail_BoardPointsFullTitle, Mail_BoardPointsFullContent, null)
                            .SetAttach(ETModel.BonusInfo.Build(ItemConfigCategory.Instance.GetItemType((int)ItemConfigId.RewardBoardPoints), Convert.ToInt32(count), (int)ItemConfigId.RewardBoardPoints), "背包溢出", false), self.Guid);
                }
            }
            // Rewards are granted before ExploreClear so the pending pool is paid out before it is
            // emptied.
            self.GiveBonus(info.Rewards, "探索");
            self.AddDailyTaskProg(DailyTaskClassId.EXPLORES);
            self.AddRecord(RecordId.EXPLORE_BONUS);
            //记录探索信息
            int duration = info.BalanceValue;
            int max = self.GetExploreMaxTime();
            var level = info.GetChapterLevel();
            int chapter = level.chapter, game = level.level;
            self.AddThemeProg(ThemeClassId.New_EndingBonus);
            // Clears BalanceValue and Rewards but keeps BalanceTime, so idle accrual continues
            // from the last settlement.
            self.ExploreClear();//清除数据
            self.Player.UpdateExploreBonusPush();
        }

        /// <summary>
        /// 探索清除奖励
        /// </summary>
        public static void ExploreClear(this ETModel.Role self, bool resetTime = false)
        {
            ExploreInfo info = self.Explore;
            // resetTime also zeroes BalanceTime, which restarts the timer from scratch on the next
            // Balance.
            if (resetTime)
                info.BalanceTime = 0;
            info.BalanceValue = 0;
            // Items is cleared in place and assigned back instead of being replaced.
            info.Rewards.Clear();
            var items = self.Explore.Items;
            if (items != null)
            {
                items.Clear();
                self.Explore.Items = items;
            }
        }

        /// <summary>
        /// 按秒加速探索
        /// </summary>
        public static void ExploreQuick(this ETModel.Role self, int time, string logFrom)
        {
            // Settles pending idle time into info.Rewards first, so the quick time below starts
            // from up-to-date per-group progress.
            self.ExploreBalance(false);
            var rewards = new RewardInfos();
            var info = self.Explore;
            var level = info.GetChapterLevel();
            int chapter = level.chapter, game = level.level;
            // Same loop as ExploreUpdate but without the theme check, and rewards go to a
            // temporary RewardInfos that is granted and disposed right away rather than to the
            // pending pool.
            foreach (var group in ExploreConfigCategory.Instance.GetGroups())
            {
                if (group.Disable)
                    continue;
                var config = group.GetConfig(chapter, game);
                if (config == null)
                    continue;
                if (config.UnlockFeature > 0 && !self.IsUnlock(config.UnlockFeature))
                    continue;
                int progress = info.GetProgress(group.Id);
                var product = self.Update(config, chapter, game, progress, time, true);
                self.AddReward(config, rewards, ref product);
                // Progress advances just as idle time would, so a quick skip also moves the
                // partial interval.
                if (product.Progress != progress)
                    info.SetProgress(group.Id, product.Progress);
            }
            self.GiveBonus(rewards, logFrom);
            rewards.Dispose();
            self.OnExploreQuick(chapter, game, time, false);
        }

        /// <summary>
        /// Counts one quick exploration toward daily tasks, task records, themes, global attributes
        /// and the power-chip record; it grants no items.
        /// </summary>
        public static void OnExploreQuick(this ETModel.Role self, int chapter, int level, int time, bool bypast)
        {
            self.AddDailyTaskProg(DailyTaskClassId.QuickExploreCount);
            self.AddTaskRecord(TaskClassId.Record_Advance_Explore);
            self.AddThemeProg(2);
            self.AddThemeProg(ThemeClassId.Record_Ex_Explore_Advance);
            self.Player.AddGlobalAttrRecord(GlobalAttrRequire.UseQuickExplore);
            self.Player.RefreshRecordPowerChip("ExtBonus", GlobalAttrRequire.UseQuickExplore);
        }

        /// <summary>
        /// 按秒加速探索
        /// </summary>
        /// <param name="chapter">章</param>
        /// <param name="level">关卡</param>
        /// <param name="time">秒</param>
        /// <param name="logFrom">日志来源</param>
        public static void ExploreQuick(this ETModel.Role self, int chapter, int level, int time, string logFrom, bool noExp = false)
        {
            // Starts every group at progress 0 and never saves progress, so the role's stored
            // exploration progress is left untouched and any chapter/level can be simulated.
            RewardInfos rewards = new RewardInfos();
            foreach (var group in ExploreConfigCategory.Instance.GetGroups())
            {
                if (group.Disable)
                    continue;
                var config = group.GetConfig(chapter, level);
                if (config == null)
                    continue;
                if (config.UnlockFeature > 0 && !self.IsUnlock(config.UnlockFeature))
                    continue;
                // Used by ExploreAhead to grant everything except experience for past stages.
                if (noExp && config.Type == ExploreItemType.Exp)
                    continue;
                var product = self.Update(config, chapter, level, 0, time, true);
                self.AddReward(config, rewards, ref product);
            }
            self.GiveBonus(rewards, logFrom);
            rewards.Dispose();
        }

        /// <summary>
        /// 加速过往关卡探索[不计经验]
        /// </summary>
        public static void ExploreAhead(this ETModel.Role self, int chapter, int level, int time, string logFrom)
        {
            self.ExploreQuick(chapter, level, time, logFrom, true);
        }

        private static void GiveBonus(this ETModel.Role self, RewardInfos rewards, string logFrom)
        {
            // Both the normal and the extra reward maps are paid out; Num is narrowed to int for
            // GiveBonus.
            foreach (var item in rewards.Rewards.Values)
            {
                self.GiveBonus(item.Id, (int)item.Num, logFrom, item.Magic, item.IID);
            }
            foreach (var item in rewards.ExtRewards.Values)
            {
                self.GiveBonus(item.Id, (int)item.Num, logFrom, item.Magic, item.IID);
            }
        }

        /// <summary>
        /// Turns a finished TimeProduct into items. It returns false when no interval completed or
        /// the total is not positive. Untheme'd configs then get a bonus: extra times rolled from
        /// the type's double attribute, plus scaled output, added as magic type 3. Example: Times
        /// 3, Product 10 gives 30 base; if 1 extra time is rolled and the scaled product is 12,
        /// diff = 4*12-30 = 18.
        /// </summary>
        private static bool AddReward(this ETModel.Role self, ExploreConfig config, RewardInfos rewards, ref TimeProduct product)
        {
            // Applies the role's per-type output scaling; unknown types keep the raw value.
            int GetProduct(ETModel.Role role, ExploreConfig cfg, int value)
            {
                switch (cfg.Type)
                {
                    case 1:
                        return role.GetExploreOnceGold(value);
                    case 2:
                        return role.GetExploreOnceExp(value);
                    case 3:
                        return role.GetExploreOnceUnitExp(value);
                    case 4:
                        return role.GetExploreOnceDust(value);
                    case 5:
                        return role.GetExploreOnceDiamond(value);
                    case 6:
                        return role.GetExploreOnceBoxChip(value);
                    default:
                        return value;
                }
            }

            int amount = product.Times;
            if (amount == 0)
                return false;
            int total = amount * product.Product;
            if (total <= 0)
                return false;
            self.AddItem(config, rewards, total, 0);
            // Theme-unlocked configs skip both the double-attribute roll and the scaling.
            if (config.UnlockTheme <= 0)
            {
                //节点特权加成_可能整除损失
                string prop = ExploreItemType.GetDoubleAttrib(config.Type);
                if (prop != null)
                    amount += SelectTimes(self.GetProfit(prop), amount);
                //按新数量统计差数
                int diff = amount * GetProduct(self, config, product.Product) - total;
                if (diff > 0)
                {
                    self.AddItem(config, rewards, diff, 3);
                }
            }
            return true;
        }

        /// <summary>
        /// Counts how many of times trials succeed with chance prop. Up to 10 trials, it rolls
        /// random.True(prop, 10000) once each; beyond that, it delegates the batch to
        /// random.SelectTimes. A non-positive prop yields 0, and an exception returns the count
        /// reached so far.
        /// </summary>
        private static int SelectTimes(Fix64 prop, int times, RandomX random = null)
        {
            if (prop <= Fix64.zero)
                return 0;
            if (random == null)
                random = RandomX.I;
            int count = 0;
            try
            {
                if (times <= 10)
                {
                    for (int i = 0; i < times; i++)
                    {
                        if (random.True(prop, 10000))
                            count++;
                    }
                }
                else
                    count = random.SelectTimes(prop.flt_value, times);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return count;
        }

        private static void AddItem(this ETModel.Role self, ExploreConfig config, RewardInfos rewards, int amount, int magicType)
        {
            // Checked again because this path is shared by every caller, including the bonus diff.
            if (config.UnlockFeature > 0 && !self.IsUnlock(config.UnlockFeature))
                return;
            switch (config.Type)
            {
                case ExploreItemType.Chest:
                    var mathItem = ItemConfigCategory.Instance.Get(config.Item);
                    // Each unit of amount is a roll on the chest item's random table.
                    var items = ItemConfigCategory.Instance.GetRandomItems(mathItem, amount, null, true);
                    foreach (var item in items)
                    {
                        rewards.Add(item.Key, item.Value, magicType);
                    }
                    break;
                case ExploreItemType.StardustGredl:
                    Fix64 prob = self.GetProfit("ExploreGreenStardustToBlue");
                    // Each unit may turn into item 1407 with the profit chance. Example: amount 10
                    // with 3 hits gives 3 of 1407 (magic 3) and 7 of config.Item.
                    var times = SelectTimes(prob, amount);
                    if (times > 0)
                    {
                        amount -= times;
                        rewards.Add(1407, times, 3);
                    }
                    if (amount > 0)
                        rewards.Add(config.Item, amount, magicType);
                    break;
                case ExploreItemType.SideShow:
                    //伪剧目转化为多个预告点
                    int divideNum = config.Num;
                    // Only whole batches of config.Num count, so a remainder is dropped. Example:
                    // amount 25, Num 10 gives 2 weighted picks of 10 each; a negative
                    // weight-select index skips that batch.
                    int times2 = amount / divideNum;
                    if (times2 > 0)
                    {
                        for (int i = 0; i < times2; i++)
                        {
                            var index = RandomX.I.Select(config.ItemWeights);
                            if (index < 0)
                                continue;
                            var id = config.Items[index];
                            AddReward(self, rewards, id, divideNum, magicType);
                        }
                    }
                    break;
                case ExploreItemType.IceSnowEvent:
                    {
                        // The theme found for this unlock id may be either surprise class, so both
                        // are tried; the cap of 5 is passed to each.
                        if (self.GetThemeByType(config.UnlockTheme) is IceSnowSurprise iceSnow && !iceSnow.IsExpired())
                        {
                            int maxTimes = 5;
                            var list = iceSnow.GetSurpriseBonus(maxTimes, amount).Export();
                            foreach (var item in list)
                            {
                                rewards.Add(item.ClassId, item.Amount, magicType);
                            }
                        }
                        if (self.GetThemeByType(config.UnlockTheme) is SpringOutingSurprise springOuting && !springOuting.IsExpired())
                        {
                            int maxTimes = 5;
                            var list = springOuting.GetSurpriseBonus(maxTimes, amount).Export();
                            foreach (var item in list)
                            {
                                rewards.Add(item.ClassId, item.Amount, magicType);
                            }
                        }
                        break;
                    }
                case ExploreItemType.SpringOutingEvent:
                    {
                        if (self.GetThemeByType(config.UnlockTheme) is SpringOutingSurprise springOuting && !springOuting.IsExpired())
                        {
                            int maxTimes = 5;
                            var list = springOuting.GetSurpriseBonus(maxTimes, amount).Export();
                            foreach (var item in list)
                            {
                                rewards.Add(item.ClassId, item.Amount, magicType);
                            }
                        }
                        break;
                    }
                default:
                    AddReward(self, rewards, config.Item, amount, magicType);
                    break;
            }
        }

        private static void AddReward(ETModel.Role role, RewardInfos rewards, int item, int amount, int magicType)
        {
            // Dice groups and dice pools are expanded into random items, and anything else is
            // added as is. For pools, the slot-unlock flag is passed to GetRandomItems in place of
            // the constant true used for groups.
            var config = ItemConfigCategory.Instance.Get(item);
            if (config.ItemType.Is(ItemType.DiceGroup))
            {
                var items = ItemConfigCategory.Instance.GetRandomItems(config, amount, null, true);
                foreach (var i in items)
                {
                    rewards.Add(i.Key, i.Value, magicType);
                }
            }
            else if (config.ItemType.Is(((ItemType)ItemTypeFlag.DicePool)))
            {
                var probabilities = role.IsSlotUnlock(PanelId.SlotPanel_Dice);
                var items = ItemConfigCategory.Instance.GetRandomItems(config, amount, null, probabilities);
                foreach (var i in items)
                {
                    rewards.Add(i.Key, i.Value, magicType);
                }
            }
            else
            {
                rewards.Add(item, amount, magicType);
            }
        }

        private static TimeProduct Update(this ETModel.Role role, ExploreConfig config, int chapter, int level, int initial, int pass, bool additional = true)
        {
            // Interval and per-time product come from the config for this role and stage; initial
            // is the carried-over progress in seconds.
            TimeProduct product = new TimeProduct(config.GetInterval(role, additional), config.GetProduct(chapter, level), initial);
            product.Update(pass);
            // For random configs, the leftover partial interval becomes a chance of one more full
            // time: a draw from Next(Period) below Progress grants it and resets progress. If the
            // draw fails, progress is kept.
            if (config.Random && product.Progress > 0 && RandomX.I.Next(product.Period) < product.Progress)
            {
                product.Progress = 0;
                product.Times++;
            }
            return product;
        }

        /// <summary> 章和关退一格 </summary>
        public static (int chapter, int level) GetChapterLevel(this ExploreInfo self)
        {
            // Example: BattleLevel 5 gives level 4; level 1 stays 1, and chapter never changes.
            int chapter = self.Domain.Profile.BattleChapter;
            int level = self.Domain.Profile.BattleLevel;
            if (level > 1)
                level--;
            return (chapter, level);
        }

        /// <summary> 结算并取得累积秒[未结算返回0] </summary>
        public static int Balance(this ExploreInfo self, bool update = false)
        {
            int now = DateMgr.Game.Now;
            // The final argument of TimeFactory is passed as true for both explore and fishing
            // balances.
            var factory = new TimeFactory(self.BalanceValue, self.BalanceTime, true);
            // If the clock is behind the stored time, the stored time is pulled back to now (when
            // updating) and nothing is earned.
            if (now < factory.Time)
            {
                if (update)
                    self.BalanceTime = now;
                return 0;
            }
            int max = self.Domain.GetExploreMaxTime();
            // Settles in 60-second steps, capped by the role's maximum explore time; BalanceValue
            // is saved only when seconds were actually settled.
            int second = factory.Balance(60, 60, max, now);
            if (update)
            {
                if (second > 0)
                {
                    self.BalanceTime = factory.Time;
                    self.BalanceValue = factory.Value;
                }
                else if (factory.Time != self.BalanceTime)
                    self.BalanceTime = factory.Time;
            }
            // The push state is refreshed on every settlement, even when 0 seconds were settled.
            self.Domain.Player.UpdateExploreBonusPush();
            return second;
        }

        /// <summary> 金币 </summary>
        public static long GetGoldNum(this ExploreInfo self)
        {
            return self.Rewards.GetAmount((int)ItemConfigId.Gold);
        }

        /// <summary> 体验 </summary>
        public static long GetExpNum(this ExploreInfo self)
        {
            return self.Rewards.GetAmount((int)ItemConfigId.Exp);
        }

        /// <summary> 星能碎片 </summary>
        public static long GetUnitExpNum(this ExploreInfo self)
        {
            return self.Rewards.GetAmount((int)ItemConfigId.RewardUnitExp);
        }

        /// <summary> 核星魂 </summary>
        public static long GetDustNum(this ExploreInfo self)
        {
            return self.Rewards.GetAmount((int)ItemConfigId.RewardDust);
        }

        /// <summary> 星能水晶 </summary>
        public static long GetDiamondNum(this ExploreInfo self)
        {
            return self.Rewards.GetAmount((int)ItemConfigId.RewardDiamond);
        }

        /// <summary> 探索快速/空闲更新前缓存次数供检查 </summary>
        public static void PreUpdateDaily(this ExploreInfo self, DailyData daily, int day)
        {
            var role = self.Domain;
            if (role.IsUnlock(FunctionUnlockId.VIP))
            {
                //暂时确保加速次数进度相同
                bool last = day - daily.Day <= 1;
                // Limits are read at the last second of the previous day.
                int timestamp = DateMgr.Game.GetDayStartTime() - 1;
                int times = last ? daily.ExploreQuickTimes : 0;//当日已用
                int max = role.GetExploreQuickMaxTimes(timestamp);//当日可用
                self.LastQuickTimes = times;
                self.LastMaxQuickTimes = max;
                // Free-time and chapter snapshots are taken only while quick uses remain.
                if (times < max)
                {
                    self.LastQuickFreeTimes = last ? daily.ExploreQuickFreeTimes : 0;
                    self.LastMaxQuickFreeTimes = role.GetExploreQuickFreeTimes(timestamp);
                    (int chapter, int level) = self.GetChapterLevel();
                    // Packs chapter and level into one int. Example: chapter 3, level 12 gives
                    // 30012.
                    self.LastQuickChapter = chapter * 10000 + level;
                }
            }
        }
    }
}
