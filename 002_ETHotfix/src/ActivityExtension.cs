/*
 * Extension methods on Activity, Role and ActivityContainer that run the activity lifecycle:
 * starting and stepping, tracking progress, recording claims, checking tasks and resetting on
 * daily, weekly and monthly ticks. Behaviour per activity is chosen by pattern matching on the
 * concrete Activity subtype inside switch statements, so one entry point such as OnStart or
 * OnDaily covers every kind. Progress is kept in ProgValue and in ProgFragValue, which is keyed by
 * a config No. Claims are kept in the static BonusFlag, VipBonusFlag, TaskBonusFlag and
 * ShareTaskBonusFlag stores. Claim checks such as HasBonus combine "not yet claimed" with
 * IsFinish, which compares GetProgress against GetCondition read from the activity's config
 * category. Time always comes from DateMgr.Game.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ETModel;
using Activity = ETModel.Activity;

namespace ETHotfix
{
	/// <summary>
	/// Stateless helpers: all data lives on the Activity, its Domain role or the config singletons,
	/// so these methods can be called in any order apart from the lifecycle hooks noted below.
	/// </summary>
	public static class ActivityExtension
	{
        /// <summary>
        /// No 0 adds to the single ProgValue counter; any other No adds to that No's entry in
        /// ProgFragValue. Either way, a kind-5 extra message carrying this activity ID is queued on
        /// the owning role.
        /// </summary>
        public static void AddProgress(this Activity self, int no, int num = 1)
        {
            if (no == 0)
            {
                self.ProgValue += num;
            }
            else
            {
				self.ProgFragValue.Add(self, no, num);
			}

            self.Domain.AddExtraMessage(5, self.ID);
        }

        /// <summary>
        /// Mirror of AddProgress, but ProgValue is clamped at zero (ProgValue 2, num 5 gives 0) and
        /// no extra message is queued.
        /// </summary>
        public static void SubProgress(this Activity self, int no, int num = 1)
        {
			if (no == 0)
			{
				self.ProgValue = Math.Max(0, self.ProgValue - num);
			}
			else
			{
				self.ProgFragValue.Sub(self, no, num);
			}
		}

		//累加进度值，用于取个别活动具有进度值的自然天有限时间内可领奖励的
		public static void AddProgressValue(this Activity self, int value)
		{
			// Unlike AddProgress, there is no No selector: the value always goes to ProgValue,
			// followed by the same kind-5 message.
			self.ProgValue += value;
			self.Domain.AddExtraMessage(5, self.ID);
		}

		/// <summary>
		/// Maps the item class to an activity ID through the config. If the role has no such
		/// activity, nothing is granted or logged.
		/// </summary>
		public static void AddActivityItem(this Role self, int classId, int amount, string logFrom, int magicType = 0)
		{
			int aid = ActivitiesConfigCategory.Instance.GetIDByItem(classId);
			Activity a = self.GetActivity(aid);
			if (a != null)
			{
				a.ProgValue += amount;
				// The log records the running total after the add, not the amount; with ProgValue
				// 4 and amount 3 it logs 7.
				int no = a.ProgValue;
				self.AddReward(classId, amount, magicType);
				LogUtil.LogItem(self, classId, no, amount, logFrom);
			}
		}

		/// <summary>
		/// 加日活跃度
		/// </summary>
		public static void AddDailyActive(this Role role, int amount)
		{
			// Order matters: the total is raised first so that the theme progress, the published
			// event and the gift push all see the new value.
			role.Daily.Active += amount;
			role.AddThemeProg(17, amount);
			Game.EventSystem.Publish(10001, role, amount);

			//推送礼包
			GiftPackComponent.Instance.TryPush(role, 11, role.Daily.Active);

			// The daily record (1603, 1) makes the legion red-pack step fire only once while that
			// record stays set, even if more activity points arrive after reaching 100.
			if (role.Daily.Active >= 100 && role.GetDailyRecord(1603, 1) == 0)
			{
				role.SetDailyRecord(1603, 1);
				role.Legion.AddRedPackTaskTimes(1, 1); 
				// Started as a coroutine and not awaited, so the caller returns before the sync
				// completes.
				role.Legion.SyncRedPacketData().Coroutine();
			}
		}

		/// <summary>
		/// 加周活跃度
		/// </summary>
		public static void AddWeeklyActive(this Role role, int amount)
		{
			role.Weekly.Active += amount;
		}

		/// <summary>
		/// OnStop runs only when Remove returned an Activity for that index; a missing index does
		/// nothing.
		/// </summary>
		public static void RemoveActivity(this Role role, string index)
		{
			if (role.Activities.Remove(index) is Activity a)
			{
				a.OnStop();
			}
		}

		/// <summary>
		/// OnStop runs before the entry is removed by its Index, so the activity is still
		/// registered while it stops.
		/// </summary>
		public static void RemoveActivity(this Role role, Activity activity)
		{
			activity.OnStop();
			role.Activities.Remove(activity.Index);
		}

        public static void OnStop(this Activity self)
        {
        }
		
        /// <summary>
        /// Per-type initialisation when an activity begins; subtypes not listed in the switch need
        /// none.
        /// </summary>
        public static void OnStart(this Activity self)
		{
			switch (self)
			{
				case ActivityCard _:
				case ActivityVipCard _:
					{
                        //开区，结算时间就归0
                        self.BalanceTime = (long)DateMgr.Game.GetDayStartTime();
					}
					break;
				case ActivityWeekend _:
					self.SetStepProg();
					break;
				case ActivitySupply _:
					{
						// Clamps the loop type to the last valid loop: with MaxLoops 3, Loops 1
						// keeps 1 and Loops 7 becomes 2.
						int maxLoops = self.GetCategory().MaxLoops;
						self.LoopsType = self.Loops < maxLoops ? self.Loops : maxLoops - 1;
					}
					break;
				case ActivityPass _:
					{
						self.BalanceTime = (long)DateMgr.Game.GetDayStartTime();
					}
					break;
				case ActivityRemnantGift _:
					{
						//计算期数
						ActivitiesConfig config = self.GetConfig();
						// Loops is the number of periods elapsed since StartTime, using the
						// configured interval and unit. It is recomputed on every start.
						self.Loops = DateMgr.Game.GetPeriods(self.StartTime, config.Interval, config.IntervalUnit);

						//custom开服活动-31,32，重置进度
						self.ClearProgress();
					}
					break;
				case ActivityRemnantShop _:
					{
						//刷新商店
						PlayShop shop = self.Domain.GetShop(8);
						// Shop 8 may be absent on the role, so the refresh is skipped when it is
						// null, but the period count is still set.
						if (shop != null)
						{
							shop.RefreshShopGood();
						}

						//设置期数
						ActivitiesConfig config = self.GetConfig();
						self.Loops = DateMgr.Game.GetPeriods(self.StartTime, config.Interval, config.IntervalUnit);
					}
					break;
				case ActivityRemnantExplore _:
					{
						ActivitiesConfig config = self.GetConfig();
						self.ProgValue = 0;
						// The profile value "cp" is reset together with ProgValue so the new round
						// starts from zero.
						self.Domain.Profile.SetInt("cp", 0);	//活动之初，领取活动倍数为0
						self.Loops = DateMgr.Game.GetPeriods(self.StartTime, config.Interval, config.IntervalUnit);
					}
					break;
			}
		}

		public static void SetStep(this Activity self, int step)
		{
			self.Step = step;
		}

		/// <summary>
		/// Runs when an activity moves to a new step, clearing whatever each subtype tracks per
		/// step. Call SetStep first so that SetStepProg sees the new Step.
		/// </summary>
		public static void OnStep(this Activity self)
        {
			switch (self)
			{
				case ActivityCard _:
				case ActivityVipCard _:
					self.ClearBonused();
					break;
				case ActivityGiftStep _:
                    self.ClearProgress();
					break;
                case ActivityWeekend _:
                    self.SetStepProg();
                    break;
                case ActivityDiamondMonthlyCard monthly:
                    monthly.IsReceive = false;
                    break;
                case ActivityDiamondMonthlyCardPlus monthlyPlus:
                    monthlyPlus.IsReceive = false; 
                    break;
            }
        }

        /// <summary>
        /// Marks the current step's ProgFragValue slot with 1; step 0 or below leaves progress
        /// untouched.
        /// </summary>
        private static void SetStepProg(this Activity self)
        {
            int step = self.Step;
            if (step > 0)
            {
                self.ProgFragValue.Set(self, step, 1);
            }
        }

		/// <summary>
		/// Full reset for ActivityPass, covering progress, VIP state, both claim flag sets and
		/// BalanceTime. ActivityRemnantDaily only drops VIP state and normal claim flags. Other
		/// types are unaffected.
		/// </summary>
		public static void Reset(this Activity self, long now)
		{
			switch (self)
			{
				case ActivityPass pass:
					pass.ProgValue = 0;
                    pass.IsVip = false;
                    pass.ClearBonused();
					pass.ClearVipBonused();
					pass.SetResetBalanceTime(now);
					break;
				case ActivityRemnantDaily remnantDaily:
					remnantDaily.IsVip = false;
					remnantDaily.ClearBonused();
					break;
			}
		}

		/// <summary>
		/// Moves BalanceTime forward to the latest whole-interval boundary not after now. It is
		/// only reached from Reset for ActivityPass, whose interval is the fixed 30-day span of
		/// 2592000 seconds.
		/// </summary>
		private static void SetResetBalanceTime(this Activity self, long now)
		{
			// GetResetTime is BalanceTime, or the role's creation day start when BalanceTime is
			// unset, plus one interval. If now is still before it, BalanceTime is left as is.
			long resetTime = self.GetResetTime();
			if (now >= resetTime)
			{
				int interval = self.GetResetInterval();
				long delta = now - resetTime;
				if (delta >= interval)
				{
					// Integer division drops the partial interval. With resetTime 2593000 and
					// delta 5000000, 5000000/2592000 is 1, so BalanceTime becomes 2593000 +
					// 2592000 = 5185000.
					self.BalanceTime = resetTime + delta / interval * interval;
				}
				else
                {
					self.BalanceTime = resetTime;
				}
			}
		}

		/// <summary>
		/// Grants or extends a feature card of the given type, then lets the activity's handler, if
		/// one is registered, hand out the bonus. An unknown type does nothing at all.
		/// </summary>
		public static void BonusFeatureCard(this ActivityCard self, int type)
		{
			FeatureCardConfig config = FeatureCardConfigCategory.Instance.Get(type);
			if (config != null)
			{
				int today = DateMgr.Game.GetDayStartTime();
				long deadLine = self.Domain.Charge.GetFeatureCardDeadLine(config.DeadLine);
                switch (config.Period)
                {
                    // Period -1 stores a deadline of -1 instead of a time.
                    case -1:
                        deadLine = -1;
                        break;
                    default:
                        {
                            int period = config.Period * DateTimeExtend.SecondsPerDay;
                            // An expired card restarts from today's day start; a live card is
                            // extended from its current deadline. Period 30 gives 2592000 seconds,
                            // so deadline D becomes D + 2592000, or today + 2592000 when D <
                            // today.
                            if (deadLine < today)
                            {
                                deadLine = today + period;
                            }
                            else
                            {
                                deadLine += period;
                            }
                        }
                        break;
                }

                self.Domain.Charge.SetFeatureCardDeadline(config.DeadLine, deadLine);
                // Type 9 also sets Monthly status 1.
                if (type == 9)
                {
                    self.Domain.Monthly.SetStatus(1, true);
                }

                IActivityHandler handler = ActivityComponent.Instance.GetHandler(self.ID);
				if (handler != null)
				{
					handler.DoBonus(self.Domain, type);
				}
			}
		}

		/// <summary>
		/// 钻石月卡累计充值
		/// </summary>
		/// <param name="self"></param>
		/// <param name="value"></param>
		public static void AddDiamondMonthlyCard(this Role self, int value)
		{
			// Activities 43 and 58 are checked independently, so one recharge counts toward both
			// cards. Each one accumulates only while it is open and not yet activated.
			if (self.GetActivity(43) is ActivityDiamondMonthlyCard activityDiamondMonthlyCard)
			{
				if (activityDiamondMonthlyCard.IsOpening() && !activityDiamondMonthlyCard.IsActivation)
				{
					// The amount is converted with ChargeConfig.GetVipExp before being added, and
					// the threshold uses the same conversion, so both sides are compared in the
					// same units.
					activityDiamondMonthlyCard.RechargeAmount += ChargeConfig.GetVipExp(value);

					//充值金额满30钻石
					if (activityDiamondMonthlyCard.RechargeAmount >= ChargeConfig.GetVipExp(30))
					{
						activityDiamondMonthlyCard.IsActivation = true;
						// TheLastDay is today's start plus 29 days, so the card covers 30 calendar
						// days counting today. RechargeAmount goes back to 0 so accumulation
						// restarts after this period.
						activityDiamondMonthlyCard.TheLastDay = DateMgr.Game.GetDayStartTime() + 29 * DateTimeExtend.SecondsPerDay;
						activityDiamondMonthlyCard.IsReceive = false;
						activityDiamondMonthlyCard.RechargeAmount = 0;
						activityDiamondMonthlyCard.StartDay = DateMgr.Game.GetDayStartTime();
						activityDiamondMonthlyCard.ReceiveCount = 0;
					}
				}
			}
			
			if (self.GetActivity(58) is ActivityDiamondMonthlyCardPlus activityDiamondMonthlyCardPlus)
			{
				if (activityDiamondMonthlyCardPlus.IsOpening() && !activityDiamondMonthlyCardPlus.IsActivation)
				{
					activityDiamondMonthlyCardPlus.RechargeAmount += ChargeConfig.GetVipExp(value);

					//充值金额满98
					if (activityDiamondMonthlyCardPlus.RechargeAmount >= ChargeConfig.GetVipExp(98))
					{
						activityDiamondMonthlyCardPlus.IsActivation = true;
						// Same activation rules as activity 43, but with the 98 threshold.
						activityDiamondMonthlyCardPlus.TheLastDay = DateMgr.Game.GetDayStartTime() + 29 * DateTimeExtend.SecondsPerDay;
						activityDiamondMonthlyCardPlus.IsReceive = false;
						activityDiamondMonthlyCardPlus.RechargeAmount = 0;
						activityDiamondMonthlyCardPlus.StartDay = DateMgr.Game.GetDayStartTime();
						activityDiamondMonthlyCardPlus.ReceiveCount = 0;
					}
				}
			}
		}

		/// <summary>
		/// 获得活动进度
		/// </summary>
		/// <param name="no">对应活动配置中的No字段</param>
		/// <returns> int型.</returns>
		public static int GetProgress(this Activity self, int no)
        {
            // ActivityAds reads progress by config kind. Milestone entries ask the category,
            // privilege entries give 1 or 0 from the role's privilege state, daily-free entries
            // always give 1, and other kinds read the No's ProgFragValue. A missing config gives
            // 0.
            switch (self)
            {
				case ActivityAds _:
					{
						ActivityAdsConfig config = self.GetConfig(no) as ActivityAdsConfig;
						if (config == null)
						{
							return 0;
						}
						switch (config.Kind)
						{
							case ActivityAdsKind.Milestone:
								return ActivityAdsConfigCategory.Instance.GetMilestoneProgress(self);
							case ActivityAdsKind.PrivilegeDaily:
								return self.Domain.IsInAdsPrivilege() ? 1 : 0;
							case ActivityAdsKind.DailyFree:
								return 1;
							default:
								{
									return self.ProgFragValue.Get(self, no);
								}
						}
					}
				case ActivityWeekend _:
					{
                        // For weekend activities, No 0 reads the shared ProgValue and other Nos
                        // read per-step fragments, matching how AddProgress and SetStepProg write
                        // them.
                        if (no == 0)
                        {
                            return self.ProgValue;
                        }
                        return self.ProgFragValue.Get(self, no);
                    }
                case ActivityDailySign activityDailySign:
                    {
                        // Daily sign entries numbered 40 and above are the VIP row and track total
                        // sign Times. Lower entries track ProgValue, which OnDaily sets to Times +
                        // 1.
                        if (no >= 40)
                        {
                            return activityDailySign.Times;
                        }
                        else
                        {
                            return activityDailySign.ProgValue;
                        }
                    }
				default:
                    {
                        return self.ProgValue;
                    }
            }
        }

		/// <summary>
		/// 清进度.
		/// </summary>
		public static void ClearProgress(this Activity self)
        {
            // Resets ProgFragValue for all Nos up to GetMaxNo; ProgValue is left as it is.
            self.ProgFragValue.Reset(self, self.GetMaxNo());
        }

        /// <summary>
        /// 是否已达成.
        /// </summary>
        /// <param name="no">对应活动配置中的No字段</param>
        /// <returns> bool型.</returns>
        public static bool IsFinish(this Activity self, int no)
        {
            // Card activities count as finished while the role holds the matching card, with no
            // progress involved. For ActivityVipCard, No 1 is the month card, No 2 the season
            // card, and any other No is never finished.
            switch (self)
            {
                case ActivityVipCard _:
                    {
                        if (no == 1)
                        {
                            return RoleExtension.IsInMonthCard(self.Domain);
                        }
                        if (no == 2)
                        {
                            return RoleExtension.IsInSeasonCard(self.Domain);
                        }
                        return false;
                    }
                case ActivityCard _:
                    {
                        FeatureCardConfig cardConfig = FeatureCardConfigCategory.Instance.Get(no);
                        if (cardConfig != null)
                        {
                            return RoleExtension.IsInFeatureCard(self.Domain, cardConfig.DeadLine);
                        }
                        return false;
                    }
                default:
                    {
                        // For every other type, progress is compared with the possibly VIP-lowered
                        // condition; for example, progress 7 against condition 5 is finished.
                        return (self.GetProgress(no) >= self.GetCondition(no));
                    }
            }
        }

        public static string GetUnfinishError(this Activity self, int no)
        {
            return "Activity_NotFinish";
        }

        public static string GetRepeatChargeError(this Activity self)
        {
            if (self is ActivityPromotio)
            {
                return "Activity_RepeatVip";
            }
            return "Activity_Sellout";
        }

        public static int GetCondition(this Activity self, int no)
        {
            // GetConfig(no) can be null when the activity has no category or no entry for that No,
            // and config is dereferenced right away.
            ActivityConfig config = self.GetConfig(no);
            int condition = config.Cond;
            // VipCond replaces Cond only when all three hold: VipCheck names a card, VipCond is
            // positive, and the role holds that card. With Cond 10 and VipCond 5, a card holder
            // needs 5.
            if (!string.IsNullOrEmpty(config.VipCheck) && config.VipCond > 0 && self.Domain.IsInFeatureCard(config.VipCheck))
            {
                condition = config.VipCond;
            }
            return condition;
        }

        public static void SetBonused(this Activity self, int no, bool flag = true)
        {
            Activity.BonusFlag.Set(self, no, flag);
        }

        public static void SetVipBonused(this Activity self, int no, bool flag = true)
        {
            Activity.VipBonusFlag.Set(self, no, flag);
        }

        public static bool IsBonused(this Activity self, int no)
        {
            switch (self)
            {
                case ActivityDailySign a:
                    {
                        // Daily sign Nos below 40 use the normal flags. A No of 40 or more is
                        // shifted down by 40 into the VIP flags, so No 43 checks VIP slot 3.
                        if (no < 40)
                        {
                            return Activity.BonusFlag.Check(a, no);
                        }

                        return Activity.VipBonusFlag.Check(a, no - 40);
                    }
                default:
                    {
                        return Activity.BonusFlag.Check(self, no);
                    }
            }
        }

        public static int GetQuantity(this Activity self, int no)
        {
            return self.ProgFragValue.Get(self, no);
        }

        /// <summary>
        /// The shop limit is the same value as GetCondition, so the VIP condition override also
        /// changes purchase limits.
        /// </summary>
        public static int GetShopLimit(this Activity self, int no)
        {
            return self.GetCondition(no);
        }

        public static bool IsSellout(this Activity self, int no)
        {
            int upper = self.GetShopLimit(no);
            // A limit of -1 means unlimited, so the entry is never sold out.
            if (upper == -1)
                return false;

            // Once-only shops treat the claim flag as the purchase record. Other shops compare the
            // No's purchase count with the limit; with limit 3, a count of 3 is sold out.
            if (self is IShopSaleOnce)
            {
                return Activity.BonusFlag.Check(self, no);
            }
            else
            {
                return self.ProgFragValue.Get(self, no) >= upper;
            }
        }

        public static bool IsAllBonused(this Activity self)
        {
            int max = self.GetMaxNo();
            // Gift activities check each No through IsBonused from max down to 1 and stop at the
            // first unclaimed one. Other types compare the number of set BonusFlag entries up to
            // max with max.
            if (self is ActivityGift)
            {
                for (int i = max; i > 0; i--)
                {
                    if (!self.IsBonused(i))
                    {
                        return false;
                    }
                }
                return true;
            }
            return Activity.BonusFlag.TotalTrue(self, max) >= max;
        }

        public static bool IsVipBonused(this Activity self, int no)
        {
            return Activity.VipBonusFlag.Check(self, no);
        }

        public static bool IsAllVipBonused(this Activity self)
        {
            int max = self.GetMaxNo();
            int cnt = Activity.VipBonusFlag.TotalTrue(self, max);
            // For ActivityPass, when FirstTrue scanning from index 0 reports 0, the count is
            // lowered by one before the comparison, so that set slot does not count toward max.
            if (self is ActivityPass && Activity.VipBonusFlag.FirstTrue(self, max, 0) == 0)
            {
                --cnt;
            }
            return cnt >= max;
        }

        public static int FirstUnBonus(this Activity self)
        {
            int max = self.GetMaxNo();
            // FirstFalse starts at No 1. A result above max means Nos 1..max are all claimed, and
            // -1 is returned.
            int no = Activity.BonusFlag.FirstFalse(self, max, 1);
            if (max >= no)
            {
                return no;
            }
            return -1;
        }

        public static int FirstUnBonusVip(this Activity self)
        {
            int max = self.GetMaxNo();
            int no = Activity.VipBonusFlag.FirstFalse(self, max, 1);
            if (max >= no)
            {
                return no;
            }
            return -1;
        }

		/// <summary>
		/// 清枚举领取标记
		/// </summary>
        public static void ClearBonused(this Activity self)
        {
            Activity.BonusFlag.Clear(self, self.GetMaxNo());
        }

		/// <summary>
		/// 清枚举vip领取标记
		/// </summary>
        public static void ClearVipBonused(this Activity self)
        {
            Activity.VipBonusFlag.Clear(self, self.GetMaxNo());
        }

        /// <summary>
        /// Claimable means not yet claimed and finished; the claim check runs first.
        /// </summary>
        public static bool HasBonus(this Activity self, int no)
        {
            return !self.IsBonused(no) && self.IsFinish(no);
        }

        public static bool HasVipBonus(this Activity self, int no)
        {
            // VIP rewards also need IsVip on the activity and their own VIP claim flag, while
            // sharing the same finish test as normal rewards.
            return self.IsVip && !self.IsVipBonused(no) && self.IsFinish(no);
        }

        public static bool CanUpgrade(this Activity self)
        {
            return ActivitiesConfigCategory.Instance.CanUpgrade(self.ID);
        }

        /// <summary>
        /// A disabled config closes the activity whatever its times. A StartTime or EndTime of 0 or
        /// less means no bound on that side. EndTime is exclusive: at now == EndTime the activity
        /// is already closed.
        /// </summary>
        public static bool IsOpening(this Activity self, bool checkUnlock = true)
        {
            ActivitiesConfig a = ActivitiesConfigCategory.Instance.Get(self.ID);
            if (a.Disable)
                return false;

            int now = DateMgr.Game.Now;
            if (self.StartTime > 0 && now < self.StartTime)
                return false;
            if (self.EndTime > 0 && self.EndTime <= now)
                return false;

            // Pass checkUnlock false to test only the config and time window, without asking the
            // role's unlock state.
            if (checkUnlock)
                return a.IsUnlock(self.Domain);
            return true;
        }

        public static bool IsUnlock(this Activity self)
        {
            ActivitiesConfig c = ActivitiesConfigCategory.Instance.Get(self.ID);
            return self.IsUnlock(c);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsUnlock(this Activity self, ActivitiesConfig config)
        {
            return config.IsUnlock(self.Domain);
        }

        /// <summary>
        /// Unlike IsOpening, this checks times only. It reports true before the start as well as
        /// after the end, and ignores Disable and unlock.
        /// </summary>
        public static bool IsExpired(this Activity self)
        {
            int now = DateMgr.Game.Now;
            if (self.StartTime > 0 && now < self.StartTime)
                return true;
            if (self.EndTime > 0 && self.EndTime <= now)
                return true;

            return false;
        }

        public static int GetResetInterval(this Activity self)
        {
            // Only ActivityPass has a reset interval, a fixed 30 days in seconds. Every other type
            // returns 0.
            if (self is ActivityPass)
            {
                const int OneMonth = 30 * 24 * 3600;
                return OneMonth;
            }

            return 0;
        }

		/// <summary>
		/// 获取活动年月重置的日期时间
		/// </summary>
		/// <returns>时间</returns>
        public static long GetResetTime(this Activity self)
        {
            // A pass that has never balanced counts from the role's creation day start. Non-pass
            // activities return 0.
            if (self is ActivityPass)
            {
                long balanceTime = self.BalanceTime;
                if (balanceTime <= 0)
                {
                    balanceTime = self.Domain.CreateDayStartTime;
                }
                return balanceTime + self.GetResetInterval();
            }
            return 0;
        }

        public static bool IsAutoResetWhenFinish(this Activity self)
        {
            return false;
        }

        //手动重置活动进度，不需要重置活动
        public static string CheckResetManual(this Activity self)
        {
            return string.Empty;
        }

		/// <summary>
		/// 期数对应轮数
		/// </summary>
		/// <param name="self"></param>
		/// <returns></returns>
        public static int GetLoopsType(this Activity self)
        {
            // Ads always use loop 0, and supply uses the LoopsType clamped in OnStart. Everything
            // else cycles Loops through MaxLoops; Loops 5 with MaxLoops 3 gives loop 2.
            switch (self)
            {
                case ActivityAds _:
                    return 0;
                case ActivitySupply _:
                    return self.LoopsType;
            }
            return self.Loops % self.GetCategory().MaxLoops;
        }

		public static ActivityConfigCategory GetCategory(this Activity self)
		{
			return ActivitiesConfigCategory.Instance.Get(self.ID).GetCategory();
		}

        public static ActivitiesConfig GetConfig(this Activity self)
		{
            return ActivitiesConfigCategory.Instance.Get(self.ID);
        }

        public static ActivityConfig GetConfig(this Activity self, int no)
        {
            // The null-conditional call makes these lookups return null when the activity has no
            // category; GetMaxNo below does not guard this.
            return self.GetCategory()?.GetConfig(self, no);
        }

        public static ActivityConfig GetFirstConfig(this Activity self)
        {
            return self.GetCategory()?.GetFirst(self);
        }

        public static Dictionary<int, ActivityConfig> GetConfigs(this Activity self)
        {
            return self.GetCategory()?.GetConfigs(self);
        }

        public static int GetMaxNo(this Activity self)
        {
            var cate = self.GetCategory();
            return cate.GetMaxNo(self);
        }

        #region Daily
        /// <summary>
        /// Runs OnDailyServer before OnDaily for each activity, so the handler's daily logic sees
        /// the previous day's state before the per-type reset clears it.
        /// </summary>
        public static void UpdateDaily(this ActivityContainer self)
        {
            foreach (var item in self.Values)
            {
                // OnDailyServer has [Conditional("SERVER")], so this call is compiled out unless
                // SERVER is defined.
                item.OnDailyServer();
                item.OnDaily();
            }
        }

        public static void UpdateWeekly(this ActivityContainer self)
        {
            foreach (var item in self.Values)
            {
                item.OnWeekly();
            }
        }

        public static void UpdateMonthly(this ActivityContainer self)
        {
            foreach (var item in self.Values)
            {
                item.OnMonthly();
            }
        }

        static void OnDaily(this Activity self)
        {
            switch (self)
            {
                // Login activities count days: each daily tick adds 1 to ProgValue.
                case ActivityLogin _:
                    {
                        self.ProgValue++;
                        break;
                    }
                case ActivityAds activityAds:
                    {
                        ActivityAdsConfigCategory.Instance.ResetDaily(activityAds);
                        break;
                    }
                case ActivityDailySign activityDailySign:
                    {
                        // After 30 signs, the next loop is entered only if its config exists, so a
                        // config with fewer loops stays on the last one. The claim flags are
                        // cleared for the new cycle either way.
                        if (activityDailySign.Times >= 30)
                        {
                            var cfg = ActivityDailySignConfigCategory.Instance.GetFirst(activityDailySign.Loops + 1);
                            if (cfg != null) //防止配置时循环几个次数
                            {
                                activityDailySign.Loops++;
                            }

                            Activity.BonusFlag.Clear(activityDailySign, 1);
                            Activity.VipBonusFlag.Clear(activityDailySign, 1);
                        }
                        activityDailySign.DailyTimes = 0;
                        // ProgValue becomes Times + 1, making the next sign reachable today;
                        // DailyTimes resets so a new sign is allowed.
                        activityDailySign.ProgValue = activityDailySign.Times + 1;

                        break;
                    }
                case ActivityNoviceGift noviceGift:
                    {
                        //新手礼包每日重置
                        noviceGift.ProgFragValue.Set(noviceGift, 1, 0);
                        break;
                    }
                case ActivityDailyCharge dailyCharge:
                    {
                        self.IsVip = false;
                        self.IsBuyVip = false;
                        self.ProgValue = 0;
                        Activity.BonusFlag.Clear(self, 1);
                        // c is the highest task in the category, or null when the activity config
                        // has no Task. Step serves as the streak counter for task id 1091.
                        ActivityTaskConfig c = self.GetConfig().Task == null ? null : self.GetTaskCategory()?.GetMax();
                        if (c != null && c.TaskId == 1091)
                        {
                            // Once the 1091 streak reaches its Cond, Step and that task's claim
                            // flag reset. Otherwise, only the other tasks' flags are cleared, so
                            // the streak and its claim survive the day.
                            if (self.Step >= c.Cond)
                            {
                                self.Step = 0;
                                Activity.TaskBonusFlag.Clear(self, c.Id);
                            }
                            else
                            {
                                var tasks = self.GetTasks();
                                foreach (var task in tasks)
                                {
                                    if (task.Value.TaskId != 1091)
                                    {
                                        Activity.TaskBonusFlag.Set(self, task.Value.Id, false);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With no 1091 streak task, Step and the task claim flags reset every
                            // day.
                            self.Step = 0;
                            Activity.TaskBonusFlag.Clear(self, 1);
                        }
                        break;
                    }
                case ActivityYMCharge ymCharge:
                    {
                        // Daily reset of the per-day charge count. Tasks with id 1147 use the
                        // role's RealCharged instead, so they are unaffected.
                        self.ProgValue = 0;
                        Activity.TaskBonusFlag.Clear(self, 1);
                        break;
                    }
                case ActivityRemnantExplore _:
                    break;
                case ActivityRemnantGift remnantGift:
                    {
                        var configs = self.GetConfigs();
                        foreach (var config in configs.Values)
                        {
                            // Entries with Reset 1 have their purchase or claim count zeroed
                            // daily. Here No 0 is not excluded, and configs is used without a null
                            // check.
                            if (config.Reset == 1)
                            {
                                self.ProgFragValue.Set(self, config.No, 0);
                            }
                        }
                        break;
                    }
                case ActivityShop _:
                    {
                        Dictionary<int, ActivityConfig> configs = self.GetConfigs();
                        if (configs == null) break;

                        foreach (var config in configs.Values)
                        {
                            // Reset 1 marks a daily reset; No 0 is skipped.
                            if (config.Reset == 1 && config.No != 0)
                            {
                                self.ProgFragValue.Set(self, config.No, 0);
                            }
                        }
                        break;
                    }
                case ActivityGift _:
                    {
                        Dictionary<int, ActivityConfig> configs = self.GetConfigs();
                        if (configs == null) break;

                        foreach (var config in configs.Values)
                        {
                            if (config.Reset == 1 && config.No != 0)
                            {
                                self.ProgFragValue.Set(self, config.No, 0);
                            }
                        }
                        break;
                    }
                case ActivityQQGroup _:
                    {
                        // IsVip is reset daily only for activity 22; 12 is reset weekly and 52
                        // monthly in the hooks below.
                        if (self.ID == 22)
                        {
                            self.IsVip = false;
                        }
                        break;
                    }
            }
        }

        static void OnWeekly(this Activity self)
        {
            switch (self)
            {
                case ActivityQQGroup _:
                    {
                        if (self.ID == 12)
                        {
                            self.IsVip = false;
                        }
                        break;
                    }
				case ActivityGift gift:
					{
						Dictionary<int, ActivityConfig> configs = self.GetConfigs();
						if (configs != null)
						{
							foreach (var config in configs.Values)
							{
								// For gifts, Reset 2 marks a weekly reset, alongside the daily
								// Reset 1 handled in OnDaily.
								if (config.Reset == 2 && config.No != 0)
								{
									self.ProgFragValue.Set(self, config.No, 0);
								}
							}
						}
					}
					break;
			}
		}

		static void OnMonthly(this Activity self)
		{
			switch (self)
			{
				case ActivityQQGroup _:
					{
						if (self.ID == 52)
						{
							self.IsVip = false;
						}
						break;
					}
			}
		}
		#endregion Daily

		#region 生命周期方法
		/// <summary>
		/// 获得任务进度数值
		/// </summary>
		/// <param name="self"></param>
		/// <param name="taskId">唯一任务别名</param>
		/// <returns></returns>
		public static int GetTaskProg(this Activity self, int taskId)
        {
            ActivityTaskConfig cfg = self.GetTaskConfig(taskId);
            if (cfg != null)
            {
                // Task progress is read from the role through the config's TaskId and TaskArg; an
                // unknown task alias gives 0.
                return self.Domain.GetTaskProg(cfg.TaskId, cfg.TaskArg);
            }
            return 0;
        }

        /// <summary>
        /// 任务是否达成
        /// </summary>
        /// <param name="self"></param>
        /// <param name="taskId">唯一任务别名</param>
        /// <returns></returns>
        public static bool IsTaskFinish(this Activity self, int taskId)
        {
            switch (self)
            {
                case ActivityFirstCharge _:
                    {
                        ActivityTaskConfig config = self.GetTaskConfig(taskId);
                        // GetChargeDay gives the day of the first charge for the task's group; 0
                        // or less means not charged yet. Days are counted inclusively: charged on
                        // day 3 and checked on day 5 gives 3, which meets Cond 3.
                        int chargeTime = (self as ActivityFirstCharge).GetChargeDay(config.Group);
                        if (chargeTime <= 0)
                            return false;
                        int repeatTime = self.Domain.Daily.Day - chargeTime + 1;
                        return repeatTime >= config.Cond;
                    }
                case ActivityFirstChargeJp _:
                    {
                        ActivityTaskConfig config = self.GetTaskConfig(taskId);
                        int chargeTime = (self as ActivityFirstChargeJp).GetChargeDay(config.Group);
                        if (chargeTime <= 0)
                            return false;
                        int repeatTime = self.Domain.Daily.Day - chargeTime + 1;
                        return repeatTime >= config.Cond;
                    }
                case ActivityDailyCharge _:
                    {
                        ActivityTaskConfig config = self.GetTaskConfig(taskId);
                        if (config.TaskId == 1091)
                        {
                            // Tasks with id 1091 compare the streak Step; other daily-charge tasks
                            // compare today's ProgValue.
                            return self.Step >= config.Cond;
                        }

                        return self.ProgValue >= config.Cond;
                    }
					//持续累充
				case ActivityYMCharge _:
					{
						ActivityTaskConfig config = self.GetTaskConfig(taskId);
						if (config.TaskId == 1147)
						{
							// Task 1147 uses the role's RealCharged total, and task 24 uses the
							// activity's ProgValue. Any other TaskId on this activity is never
							// finished.
							return self.Domain.Charge.RealCharged >= config.Cond;
						}
						if (config.TaskId == 24)
						{
							return self.ProgValue >= config.Cond;
						}
						return false;
					}

				case ActivityRemnantExplore _:
					{
						ActivityTaskConfig config = self.GetTaskConfig(taskId);
						if (config == null)
						{
							return false;
						}

						//custom2开服活动-64，押注，只计数，每日重置
						if (config.TaskId == 2008)
						{
							// Task 2008 compares the activity's own ProgValue counter instead of
							// role task progress.
							return self.ProgValue >= config.Cond;
						}

						if (config != null)
						{
							return self.Domain.GetTaskProg(config.TaskId, config.TaskArg) >= config.Cond;
						}

						return false;
					}

				default:
                    {
                        ActivityTaskConfig config = self.GetTaskConfig(taskId);
                        // A missing task config counts as not finished instead of failing.
                        return config != null && self.Domain.GetTaskProg(config.TaskId, config.TaskArg) >= config.Cond;
                    }
            }
        }

        /// <summary>
        /// 获得任务奖励是否达成
        /// </summary>
        /// <param name="self"></param>
        /// <param name="taskId">唯一任务别名</param>
        /// <returns></returns>
        public static bool HasTaskBonus(this Activity self, int taskId)
        {
            return !self.IsTaskBonused(taskId) && self.IsTaskFinish(taskId);
        }

        /// <summary>
        /// 任务领取奖励记录
        /// </summary>
        /// <param name="self"></param>
        /// <param name="taskId">唯一任务别名</param>
        /// <returns></returns>
        public static bool IsTaskBonused(this Activity self, int taskId)
        {
            return Activity.TaskBonusFlag.Check(self, taskId);
        }

        /// <summary>
        /// 任务VIP领取奖励记录
        /// </summary>
        /// <param name="self"></param>
        /// <param name="taskId">唯一任务别名</param>
        /// <returns></returns>
        public static bool IsTaskVipBonused(this Activity self, int taskId)
        {
            return Activity.TaskVipBonusFlag.Check(self, taskId);
        }

        /// <summary>
        /// 是否所有任务都领取
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static bool IsTaskAllBonused(this Activity self)
        {
            // Assumes task ids run from 1 to MaxId, so the category must exist; with MaxId 5, five
            // set flags means all are claimed.
            int max = self.GetTaskCategory().MaxId;
            return Activity.TaskBonusFlag.TotalTrue(self, max) >= max;
        }

        /// <summary>
        /// 第一个未完成的任务
        /// </summary>
        /// <param name="self"></param>
        /// <param name="maxId">最大唯一id</param>
        /// <returns></returns>
        public static int FirstUnBonusTask(this Activity self, int maxId = 0)
        {
            // maxId 0 or less falls back to the category's MaxId. -1 means every task from 1 to
            // maxId is claimed.
            if(maxId <= 0) maxId = self.GetTaskCategory().MaxId;
            int taskId = Activity.TaskBonusFlag.FirstFalse(self, maxId, 1);
            if (maxId >= taskId)
            {
                return taskId;
            }
            return -1;
        }

        /// <summary>
        /// 标记任务是否领取（不需要领取）
        /// </summary>
        /// <param name="self"></param>
        /// <param name="taskId">唯一任务别名</param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public static void SetTaskBonused(this Activity self, int taskId, bool flag = true)
        {
            Activity.TaskBonusFlag.Set(self, taskId, flag);
        }

        /// <summary>
        /// 标记任务Vip是否领取（是否充值）
        /// </summary>
        /// <param name="self"></param>
        /// <param name="taskId">唯一任务别名</param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public static void SetTaskVipBonused(this Activity self, int taskId, bool flag = true)
        {
            Activity.TaskVipBonusFlag.Set(self, taskId, flag);
        }

        /// <summary>
        /// 清枚举任务的领取标识
        /// </summary>
        /// <param name="self"></param>
        public static void ClearTaskBonused(this Activity self)
        {
            // Clears task claim flags up to the category's MaxId; VIP task flags are left alone.
            Activity.TaskBonusFlag.Clear(self, self.GetMaxTaskId());
        }
        #endregion

        #region 分享任务
        public static int FirstUnBonusShareTask(this Activity self, int maxId = 0)
        {
            // Works like FirstUnBonusTask but reads the share-task category and
            // ShareTaskBonusFlag, which are kept apart from normal tasks.
            if (maxId <= 0) maxId = self.GetShareTaskCategory().MaxId;
            int taskId = Activity.ShareTaskBonusFlag.FirstFalse(self, maxId, 1);
            if (maxId >= taskId)
            {
                return taskId;
            }
            return -1;
        }

        public static void SetShareTaskBonused(this Activity self, int taskId, bool flag = true)
        {
            Activity.ShareTaskBonusFlag.Set(self, taskId, flag);
        }

        public static bool IsShareTaskBonused(this Activity self, int taskId)
        {
            return Activity.ShareTaskBonusFlag.Check(self, taskId);
        }

        public static int GetShareTaskProgress(this Activity self, World world, int group = 0)
        {
            // The charged amount comes from the world record for this activity and group, not from
            // the role.
            int charged = world.Charge.GetActivityCharged(self.ID, group);

            // Groups 0 and 1 also get a growth bonus configured per activity and server day.
            // Charged 500 plus growth 200 gives 700.
            if (group <= 1)
            {
                ActivityShareGrowConfig cfg = ActivityShareGrowConfigCategory.Instance.GetConfig(self.ID, self.Domain.Daily.ServerDay);
                if (cfg != null)
                {
                    charged += cfg.GetGrowValue();
                }
            }
            return charged;
        }

        public static bool IsShareTaskFinish(this Activity self, World world, int taskId)
        {
            ActivityTaskConfig config = self.GetShareTaskCategory().Get(taskId);
            // Progress is read for the task's own group, so tasks in different groups advance
            // separately.
            return self.GetShareTaskProgress(world, config.Group) >= config.Cond;
        }
        #endregion

        //获得任务配置表
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ActivityTaskConfigCategory GetTaskCategory(this Activity self)
        {
            return ActivitiesConfigCategory.Instance.Get(self.ID).GetTaskCategory();
        }

        //获得分享任务配置表
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ActivityTaskConfigCategory GetShareTaskCategory(this Activity self)
        {
            return ActivitiesConfigCategory.Instance.Get(self.ID).GetShareTaskCategory();
        }

        public static ActivityTaskConfig GetTaskConfig(this Activity self, int taskId)
        {
            return self.GetTaskCategory()?.Get(taskId);
        }

        public static Dictionary<int, ActivityTaskConfig> GetTasks(this Activity self)
        {
            return self.GetTaskCategory()?.GetTasks();
        }

        public static Dictionary<int, List<ActivityTaskConfig>> GetGroupTasks(this Activity self)
        {
            return self.GetTaskCategory()?.GetGroupTasks();
        }

        public static int GetMaxTaskId(this Activity self)
        {
            return self.GetTaskCategory().MaxId;
        }

        //补签需要的钻石
        public static int GetSignMissCost(this ActivityDailySign self)
        {
			// cfg[0] is the base cost, cfg[1] the step and cfg[2] the number of misses per step.
			// With {10, 5, 3} and 7 misses, 10 + (7/3)*5 = 20; below 3 misses the cost stays 10.
			int[] cfg = CommonConfig.DailySignCost;
			int tried = self.MissTimes;
			if (tried >= cfg[2])
				return cfg[0] + (tried / cfg[2]) * cfg[1];
			return cfg[0];
		}

        public static bool IsOptional(this ActivitySupply self, ActivityConfig config)
        {
            return BoxConfigCategory.Instance.IsOptional(config.GetFirstBonus().ClassId);
        }

        /// <summary>
        /// 充值成功后领取的不带免费的礼包
        /// </summary>
        public static List<BonusInfo> GetUpgradeBonus(this ActivityDailyCharge self)
        {
            // Every non-free entry is marked claimed while its bonuses are collected, so it cannot
            // be claimed again separately; free entries keep their own claim path.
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

        [Conditional("SERVER")]
        static void OnDailyServer(this Activity self)
        {
            // Exceptions from the handler are logged and swallowed, so UpdateDaily goes on to
            // OnDaily for this activity and to the remaining activities.
            try
            {
                if (self is ActivityDailyCharge || self is ActivityYMCharge)
                {
                    // Only daily-charge and YM-charge activities are passed to their registered
                    // handler.
                    IActivityHandler handler = ActivityComponent.Instance.GetHandler(self.ID);
                    handler.OnDaily(self);
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e);
            }
        }
        public static long GetIntervalTime(this Activity self)
        {
            ActivitiesConfig config = self.GetConfig();
            TimeUnitType unitType = config.IntervalUnit;
            // Only day units are converted, as Interval days of SecondsPerDay each; any other unit
            // returns int.MaxValue.
            if (unitType == TimeUnitType.Day)
            {
                return DateTimeExtend.SecondsPerDay * config.Interval;
            }
            return int.MaxValue;
        }
        public static long GetLastTime(this Activity self)
        {
            long interval = self.GetIntervalTime();
            // Seconds left in the current period. With an interval of 86400 and 90000 seconds
            // since StartTime, 90000 % 86400 is 3600, leaving 82800.
            return interval - (DateMgr.Game.Now - self.StartTime) % interval;
        }
    }
}
