/*
 * Extension methods that run the periodic resets and derived reads for a player's saved state.
 * They cover daily and weekly resets for ladder, charge, diamond adventure and castle peak data,
 * online-time accounting, ladder win rates, and appearance lookups that fall back when the stored
 * choice is not usable. The charge bookkeeping is split in two steps: PreUpdateDaily keeps the
 * NoChargeDays streak from a day's DailyData, and UpdateDaily then acts on that streak. Balance
 * moves LastOnlineBalance forward to the current time and adds the elapsed span to both the total
 * and the per-day online counters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public static class RoleObjectExtension
    {
        /// <summary>
        /// The value passed to GetRandom is id plus a seed. The seed stays fixed for the month
        /// unless the monthly Refresh entry is set. For example, id 3 with no Refresh entry and a
        /// month start of M passes M + 3, so each id gets its own value under the same seed.
        /// </summary>
        public static RandomX GetDismissShopRandom(this Player self, int id)
        {
            var goodsData = self.Monthly.DismissGoods;
            // A missing DismissGoods record and a missing Refresh key both give 0, and 0 falls
            // back to the month start below.
            long seed = goodsData?.QueryLong("Refresh") ?? 0;
            if (seed == 0)
            {
                seed = DateMgr.Game.GetMonthStartTime();
            }
            return self.GetRandom(id + seed);
        }

        #region 竞技场
        /// <summary>
        /// 获取绘卷积分
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetPictureScore(this Role self)
        {
            // The score is not a separate field; it is the held count of item 1026.
            return self.GetItemNum(1026);
        }

        /// <summary>
        /// 每天重置逻辑
        /// </summary>
        public static void UpdateDaily(this LadderInfo self)
        {
            self.BuyCount = 0;
            self.BattleCount = 0;
            self.ClearWorshipReward();
        }

        /// <summary>
        /// 每周重置逻辑
        /// </summary>
        public static void UpdateWeek(this LadderInfo self)
        {
            // Maps item id to count. It is filled through CollectionHelper.AddValue with one call
            // for each tier newly earned this week, so the mail attachment is built from one entry
            // per item id.
            Dictionary<int, int> items = new Dictionary<int, int>(); // 道具id 道具数量
            foreach (LadderWeeklyBonusConfig config in LadderWeeklyBonusConfigCategory.Instance.Values)
            {
                // A tier pays when the season battle count has reached its NeedValue and
                // IsWeeklyReward has not already flagged it. Only BonusId1 and BonusNum1 are paid.
                // For example, with 12 battles and tiers at 5, 10 and 20, the first two unflagged
                // tiers pay.
                if (self.SeasonBattleCount >= config.NeedValue && !self.IsWeeklyReward(config.Id))
                {
                    self.SetWeeklyReward(config.Id);
                    CollectionHelper.AddValue(items, config.BonusId1, config.BonusNum1);
                }
            }

            // No mail is sent when no tier was earned.
            if (items.Count > 0)
            {
                List<BonusInfo> rewards = new List<BonusInfo>();
                foreach (KeyValuePair<int, int> item in items)
                {
                    rewards.Add(BonusInfo.Build(item.Key, item.Value));
                }
                Mail mail = Mail.Personal.Create(Mail.Localize("Mail_WeeklyLadderRewardTitle"), Mail.Localize("Mail_WeeklyLadderRewardContent"))
                    .SetAttach(rewards, "竞技每周奖励");
                // The reward mail goes to the owning domain's Guid.
                MailComponentSystem.Post(mail, self.Domain.Guid);
            }
            //竞技场周战斗场次
            self.SeasonBattleCount = 0;
            // The counter and the flags are cleared only after the payout above. Clearing them
            // first would make every tier fail its NeedValue check.
            self.ClearWeeklyReward();
        }

        public static int GetMaxFreeBattleTimes(this LadderInfo self)
        {
            // The base is 3 free battles plus the LadderExtCount profit. For example, a profit of
            // 2 gives 5.
            return 3 + self.Domain.GetProfitInt("LadderExtCount");
        }


        /// <summary>
        /// 获取竞技场胜率
        /// </summary>
        /// <param name="fail">特殊情况失败数</param>
        /// <returns>胜率</returns>
        public static float GetWinRate(this LadderInfo self, int fail = 0)
        {
            int win = self.WinAmount, fight = self.FightAmount;
            // The fight count is raised to at least win + fail, so the extra failures count and
            // the rate cannot exceed 100. For example, win 8, fight 9 and fail 3 give fight 11 and
            // a rate of about 72.7. Zero fights give 0 instead of a division by zero.
            if (fight < win + fail)
            {
                fight = win + fail;
            }

            return fight > 0 ? 100f * win / fight : 0;
        }


        /// <summary>
        /// 获取竞技场战斗信息 总场次 胜场 胜率
        /// </summary>
        /// <param name="fail">特殊情况失败数</param>
        /// <returns>胜率</returns>
        public static (int win, int fight, float rate) GetFightInfo(this LadderInfo self,int fail = 0)
        {
            // Uses the same adjustment as GetWinRate and also returns the adjusted fight count;
            // keep the two methods in step.
            int win = self.WinAmount, fight = self.FightAmount;
            if (fight < win + fail)
            {
                fight = win + fail;
            }
            //竞技场总场次.胜场.胜率
            return (win, fight, fight > 0 ? 100f * win / fight : 0);
        }

        #endregion


        /// <summary>
        /// 凌晨0点前的数据记账
        /// </summary>
        /// <param name="self"></param>
        /// <param name="daily"></param>
        public static void PreUpdateDaily(this ChargeData self,DailyData daily)
        {
            // Any positive Charge or RealCharge for the day breaks the streak. Otherwise the
            // no-charge streak grows by one.
            if (daily.Charge > 0 || daily.RealCharge > 0)
            {
                self.NoChargeDays = 0;
            }
            else
            {
                self.NoChargeDays++;
            }
        }
        public static void UpdateDaily(this ChargeData self)
        {
            // NoChargeDays is not reset here, so once the streak reaches 7 this branch repeats
            // every day until a charge breaks it. GiftScore is reset only for a player whose
            // TotalCharged is not positive.
            if (self.NoChargeDays >= 7)
            {
                self.GiftPopup = 1;
                if (self.TotalCharged <= 0)
                {
                    self.GiftScore = GiftPacksLevelConfigCategory.Instance.GetResetScore();
                }
            }

            // The gift and growth-fund pushes run on every daily update, whatever the charge
            // streak.
            GiftPackComponent comp = SingleComponent<GiftPackComponent>.Instance;

            //礼包推送
            comp.TryPushDate(self.Domain);
            //成长基金推送
            comp.TryPushDateLevel(self.Domain);
        }
        #region 角色在线时间 
        /// <summary>
        /// now defaults to -1, which means the local clock is read. The method settles online time
        /// from the last balance point up to now.
        /// </summary>
        public static void Balance(this FigureInfo self, long now = -1)
		{
			long lastOnlineTime = self.LastOnlineTime;        // 期望成上线

			long lastBalanceTime = self.LastOnlineBalance;    // 上次余额时间

			// The method returns early in two cases: no login has ever been recorded, or the
			// balance already sits at the last offline time after the last login, which means this
			// session was settled at logout.
			if (lastOnlineTime <= 0) // 没有历史在线记录
				return;
			else if (lastOnlineTime < lastBalanceTime && lastBalanceTime == self.LastOfflineTime)
                return;
			else if (lastBalanceTime < lastOnlineTime)
			{
				// A balance point older than the current login is moved up to the login time, so
				// time spent offline is never counted.
				lastBalanceTime = lastOnlineTime; // 这种情况大部分就一般是初始化过程中没有数据，暂时先不管，外部加载数据的时候需要做这么个
                self.LastOnlineBalance = lastOnlineTime;
            }

            if (now == -1)
                now = DateMgr.Local.Now;

            // A clock at or before the balance point adds nothing, which also keeps the elapsed
            // span from going negative.
            if (now <= lastBalanceTime) // 没有结余时间
                return;

			int costTime = (int)(now - lastBalanceTime);
            // The stored balance moves to now, but the local lastBalanceTime keeps the old value
            // for the day-boundary check below.
            self.LastOnlineBalance = now;
            self.TotalOnlineTime += costTime;

            int todayMill = DateMgr.Local.GetDayStartTime();
            // If the last balance was before today's start, the daily counter restarts with only
            // the time since midnight. For example, a balance at 23:50 and now at 00:20 add 30
            // minutes to the total but set the daily counter to 20 minutes.
            if (lastBalanceTime < todayMill)
			{
                self.DailyOnlineTime = (int)(now - todayMill);
                return;
			}

            self.DailyOnlineTime += costTime;
        }
        #endregion 角色在线时间
        #region 皮肤称号
        public static int GetWearAppellation(this FigureInfo self)
        {
            // A null Domain short-circuits the whole chain to null. Any case that gives no entry,
            // or an entry that fails CanAdditive(true), reports 0.
            AppellationEns ens = self.Domain?.Appellation.GetEns(self.Title);
            if (ens == null)
                return 0;
            if (!ens.CanAdditive(true))
                return 0;
            return self.Title;
        }
        #endregion

        #region 头像框
        public static int GetWearHead(this FigureInfo self)
        {
            int headId = self.Frame;
            // If the profile does not hold the stored frame, frame 36001 is returned in its place.
            if (!self.Domain.Profile.HasHeadFrame(headId))
                return 36001;

            return headId;
        }
        #endregion
        #region 外部调用活动系数

        public static int GetRaceHero(this FigureInfo self, int race)
        {
            // Each race's hero is stored under its own key built by FigureType.GetRaceHerosStr. A
            // race with no stored hero reads 0.
            return self.GetInt(FigureType.GetRaceHerosStr(race), 0);
        }
        public static void SetRaceHero(this FigureInfo self, int race, int hero)
        {
            self.SetInt(FigureType.GetRaceHerosStr(race), hero);
        }

        #endregion
        /// <summary>
        /// 钻石大冒险日常重置
        /// </summary>
        public static void UpdateDaily(this DiamondAdventure self)
        {
            // Nothing changes unless the diamond adventure is open for the player. RefreshDay
            // stores the game-clock day start of the last reset.
            if (self.Domain.Player.IsOpenDiamondAdventure())
            {
                int today = DateMgr.Game.GetDayStartTime(DateMgr.Game.Now);
                //初始化
                if (self.RefreshDay == 0)
                {
                    //需要处理防止最后一关未通关的情况
                    if (self.NextLevel > self.Level)
                    {
                        self.Level = self.NextLevel;
                        //同步历史最高层
                        self.SetTaskValue(5, self.Level + 1);
                    }
                    self.InNode = 0;
                    self.State = 0;
                    self.IsOver = false;
                    self.RefreshDay = today;
                    //清空中途获取的钻石
                    self.GetDiamond = 0;
                }

                if (self.RefreshDay < today)
                {
                    //计算之前离线时间的退化
                    int num = CountTargetWeekdays(self.RefreshDay, today);

                    for (int i = 0; i < num; i ++)
                    {
                        // A finished run is promoted on the first counted day. That clears IsOver,
                        // so each later counted day in the same loop takes the decay branch. For
                        // example, with 3 counted days, a finished run and NextLevel above Level,
                        // the level rises once and then drops twice, unless the player is in
                        // fantasy card. A finished run with no higher NextLevel keeps IsOver true,
                        // so no day changes the level.
                        if (self.IsOver)
                        {
                            if (self.NextLevel > self.Level)
                            {
                                self.Level = self.NextLevel;
                                self.SetTaskValue(5, self.Level + 1);
                                self.InNode = 0;
                                self.State = 0;
                                self.IsOver = false;
                                self.RefreshDay = today;
                                self.GetDiamond = 0;
                            }
                        }
                        else
                        {
                            //退化
                            if (!self.Domain.IsInFantasyCard())
                            {
                                // Each counted day lowers Level by one, with a floor of 0.
                                self.Level = self.Level - 1;
                                if (self.Level < 0)
                                {
                                    self.Level = 0;
                                }
                            }
                        }
                    }
                    // The run state is reset and RefreshDay is moved to today whatever happened in
                    // the loop.
                    self.InNode = 0;
                    self.State = 0;
                    self.IsOver = false;
                    self.RefreshDay = today;
                    self.GetDiamond = 0;
                }
            }
        }

        // 统计从 startTime 到 today 之间的2、4、6日数量
        private static int CountTargetWeekdays(int startTime, int today)
        {
            // The span is converted to whole days of 86400 seconds. Each full week adds 3 matches,
            // and the leftover days are checked one by one starting from the day after startTime.
            // The start day is excluded and today is included. For example, a start whose
            // GetDayOfWeek is 1 with 9 days elapsed gives 3 from the full week, then leftover day
            // values 2 and 3, of which 2 matches, for a total of 4.
            int totalDays = (today - startTime) / (24 * 60 * 60);
            int fullWeeks = totalDays / 7;
            int count = fullWeeks * 3; // 每周至少3天匹配
            int remainingDays = totalDays % 7;

            // 判断剩余天数中是否包含匹配的周几
            int startDayOfWeek = DateMgr.Game.GetDayOfWeek(startTime);
            
            for (int i = 1; i <= remainingDays; i++)
            {
                // The mod 7 keeps the weekday value in the 0 to 6 range returned by GetDayOfWeek,
                // so values 2, 4 and 6 are the ones counted.
                int currentDayOfWeek = (startDayOfWeek + i) % 7;
                switch (currentDayOfWeek)
                {
                    case 2:
                    case 4:
                    case 6:
                        count++;
                        break;
                }
            }

            return count;
        }

        public static void UpdateDaily(this CastlePeakInfo self)
        {
            // The daily reset clears the normal and god battle counters and the god battle buys,
            // then clears worship with an argument of 30.
            self.BattleCount = 0;
            self.GodBattleCount = 0;
            self.GodBuyBattle = 0;
            self.ClearWorship(30);
        }

        public static void UpdateWeekly(this CastlePeakInfo self)
        {
            // The weekly reset only zeroes GodRank and GodHost; the daily counters are left to
            // UpdateDaily.
            self.GodRank = 0;
            self.GodHost = 0;
        }


    }
}
