/*
 * Core theme helpers. They look up configs by theme ID and current loop, check open or expired
 * state against game time, and read or write tier progress and claim flags in Theme's slot stores.
 * They also track task progress and hold state helpers for champion rush bets, anniversary game
 * rounds, void clash routes and welcome-back periods. Most lookups chain GetConfig, GetCategory
 * and GetTaskCategory with null propagation, so a theme without config rows gives null or 0 there.
 * Tier and task numbers run from 1, and range checks loop over 1 to the given maximum.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeExtension
	{
		/// <summary>
		/// 主题的配置（按活动ID）
		/// </summary>
		public static ThemesConfig GetConfig(this Theme self)
		{
			return ThemesConfigCategory.Instance.Get(self.ID);
		}

		public static ThemeConfigCategory GetCategory(this Theme self)
		{
			return self.GetConfig()?.GetCategory();
		}

		public static ThemeTaskConfigCategory GetTaskCategory(this Theme self)
		{
			return self.GetConfig()?.GetTaskCategory();
		}

		/// <summary>
		/// 未到开始或已到结束时间（为 0 的一端不限）
		/// </summary>
		public static bool IsExpired(this Theme self)
		{
			// A 0 at either end leaves that end open; with StartTime 100 and EndTime 200, now 99
			// and now 200 are expired and 100 to 199 are open.
			int now = DateMgr.Game.Now;
			if (self.StartTime > 0 && now < self.StartTime)
				return true;
			if (self.EndTime > 0 && self.EndTime <= now)
				return true;

			return false;
		}

		/// <summary>
		/// 开始之后、结束之前
		/// </summary>
		public static bool IsOpening(this Theme self)
		{
			return !self.IsExpired();
		}

		/// <summary>
		/// 本轮（theme.Loops）的配置（按 No）
		/// </summary>
		public static Dictionary<int, ThemeConfig> GetConfigs(this Theme self)
		{
			// Rows are chosen by self.Loops, so each loop of a repeating theme reads its own
			// tiers.
			return self.GetCategory()?.GetConfigs(self.Loops);
		}

		public static ThemeConfig GetConfig(this Theme self, int no)
		{
			return self.GetCategory()?.GetConfig(no, self.Loops);
		}

		public static ThemeConfig GetFirstConfig(this Theme self)
		{
			return self.GetCategory()?.GetFirst(self.Loops);
		}

		public static int GetMaxNo(this Theme self)
		{
			// 0 when there is no category, so loops up to GetMaxNo run zero times.
			return self.GetCategory()?.GetMaxNo(self.Loops) ?? 0;
		}

		/// <summary>
		/// 1 到 maxNo 中第一个未领取的档位（都已领取时为 0）
		/// </summary>
		public static int FirstUnBonus(this Theme self, int maxNo)
		{
			// With tiers 1 and 2 claimed and 3 not, this returns 3; maxNo 0 skips the loop and
			// returns 0.
			for (int no = 1; no <= maxNo; no++)
			{
				if (!self.IsBonused(no))
				{
					return no;
				}
			}
			return 0;
		}

		/// <summary>
		/// 进度（ProgValue）达到档位的条件
		/// </summary>
		public static bool IsFinish(this Theme self, int no)
		{
			var config = self.GetConfig(no);
			// A tier with no config row counts as unfinished.
			return config != null && self.ProgValue >= config.Cond;
		}

		/// <summary>
		/// 进度：no 为 0 时加 ProgValue，否则加该档位的计数
		/// </summary>
		public static void AddProgress(this Theme self, int no, int num = 1)
		{
			// no 0 is the overall progress; any other no keeps its own count in ProgFragValue,
			// which GetQuantity reads back.
			if (no == 0)
			{
				self.ProgValue += num;
			}
			else
			{
				self.ProgFragValue.Add(self, no, num);
			}
		}

		/// <summary>
		/// 退回进度（同 ActivityExtension.SubProgress）：no 为 0 时退 ProgValue，不低于 0
		/// </summary>
		public static void SubProgress(this Theme self, int no, int num = 1)
		{
			if (no == 0)
			{
				// Clamped: ProgValue 3 minus 5 becomes 0, not -2.
				self.ProgValue = Math.Max(0, self.ProgValue - num);
			}
			else
			{
				self.ProgFragValue.Sub(self, no, num);
			}
		}

		/// <summary>
		/// 可购买升级（开启）的主题（同 ActivityExtension.CanUpgrade）
		/// </summary>
		public static bool CanUpgrade(this Theme self)
		{
			return ThemesConfigCategory.Instance.CanUpgrade(self.ID);
		}

		/// <summary>
		/// 只卖一次的商品以领取标记记已售（同活动的 IShopSaleOnce）
		/// </summary>
		public static bool IsSellOnce(this Theme self)
		{
			return self is IShopSaleOnce;
		}

		/// <summary>
		/// 商品限购数（同 ActivityExtension.GetShopLimit：档位的条件）
		/// </summary>
		public static int GetShopLimit(this Theme self, int no)
		{
			return self.GetConfig(no).Cond;
		}

		/// <summary>
		/// 1 到 max 中已领取的档位数
		/// </summary>
		public static int TotalBonused(this Theme self, int max)
		{
			return Theme.BonusFlag.TotalTrue(self, max);
		}

		/// <summary>
		/// 全部档位都已领取（同 ActivityExtension.IsAllBonused）
		/// </summary>
		public static bool IsAllBonused(this Theme self)
		{
			int max = self.GetMaxNo();
			// With no tiers, max is 0 and the check is 0 >= 0, so it reports all claimed.
			return Theme.BonusFlag.TotalTrue(self, max) >= max;
		}

		public static void AddProgressValue(this Theme self, int value)
		{
			self.ProgValue += value;
		}

		/// <summary>
		/// 主题的任务（按 Id）
		/// </summary>
		public static Dictionary<int, ThemeTaskConfig> GetTasks(this Theme self)
		{
			return self.GetTaskCategory()?.GetTasks();
		}

		public static ThemeTaskConfig GetTaskConfig(this Theme self, int task)
		{
			return self.GetTaskCategory()?.Get(task);
		}

		public static int GetMaxTaskId(this Theme self)
		{
			// 0 when the theme has no task category.
			return self.GetTaskCategory()?.MaxId ?? 0;
		}

		/// <summary>
		/// 1 到 maxNo 中第一个未领取的任务（都已领取时为 0）
		/// </summary>
		public static int FirstUnBonusTask(this Theme self, int maxNo)
		{
			for (int no = 1; no <= maxNo; no++)
			{
				// Same scan as FirstUnBonus but over the task claim flags.
				if (!self.IsTaskBonused(no))
				{
					return no;
				}
			}
			return 0;
		}

		public static int GetTaskProgress(this Theme self, int task)
		{
			return Theme.TaskProgValue.Get(self, task);
		}

		public static void AddTaskProgress(this Theme self, int task, int value)
		{
			Theme.TaskProgValue.Add(self, task, value);
		}

		/// <summary>
		/// 任务进度达到任务的条件
		/// </summary>
		public static bool IsTaskFinish(this Theme self, int task)
		{
			var config = self.GetTaskConfig(task);
			// A task with no config row counts as unfinished.
			return config != null && self.GetTaskProgress(task) >= config.Cond;
		}

		public static void RemoveTheme(this Role self, Theme theme)
		{
			// Removal is keyed by the theme's Index, not its ID.
			self.Themes.Remove(theme.Index);
		}

		public static int GetQuantity(this Theme self, int no)
		{
			return self.ProgFragValue.Get(self, no);
		}

		public static bool IsBonused(this Theme self, int no)
		{
			return Theme.BonusFlag.Check(self, no);
		}

		public static void SetBonused(this Theme self, int no, bool flag = true)
		{
			Theme.BonusFlag.Set(self, no, flag);
		}

		/// <summary>
		/// 清领取标记（同 ActivityExtension.ClearBonused）
		/// </summary>
		public static void ClearBonused(this Theme self)
		{
			// Only flags 1 to the current loop's GetMaxNo are cleared.
			Theme.BonusFlag.Clear(self, self.GetMaxNo());
		}

		public static bool IsVipBonused(this Theme self, int no)
		{
			return Theme.VipBonusFlag.Check(self, no);
		}

		public static void SetVipBonused(this Theme self, int no, bool flag = true)
		{
			Theme.VipBonusFlag.Set(self, no, flag);
		}

		public static bool IsTaskBonused(this Theme self, int task)
		{
			return Theme.TaskBonusFlag.Check(self, task);
		}

		public static void SetTaskBonused(this Theme self, int task, bool flag = true)
		{
			Theme.TaskBonusFlag.Set(self, task, flag);
		}

		#region 冠军冲刺

		/// <summary>
		/// 某轮的投注（0：未投注）
		/// </summary>
		public static int GetBetting(this RallyRush self, int round)
		{
			return RallyRush.Bettings.Get(self, round);
		}

		public static void SetBetting(this RallyRush self, int round, int no)
		{
			RallyRush.Bettings.Set(self, round, no);
		}

		/// <summary>
		/// 剩余的投注币（普通先用，再用高级）
		/// </summary>
		public static int GetTotalBetCoin(this RallyRush self)
		{
			return self.BetCoin + self.SeniorBetCoin;
		}

		public static bool HasBetCoin(this RallyRush self)
		{
			return self.GetTotalBetCoin() > 0;
		}

		#endregion

		/// <summary>
		/// 周年争夺赛阵营排行的组号：活动ID * 10 + 阵营
		/// </summary>
		public static int GetAnniversaryGameRankSubType(this int id, int camp)
		{
			// id 7 and camp 2 give 72; camps must stay within 0 to 9, since id 7 with camp 10
			// would equal id 8 with camp 0.
			return id * 10 + camp;
		}

		/// <summary>
		/// 周年争夺赛换轮：本轮积分、阵营与报名的轮次清零，阵营目标奖励的领取记录重新开始
		/// </summary>
		public static void ResetRound(this AnniversaryGame self)
		{
			self.RoundScore = 0;
			self.ProgValue = 0;
			self.Camp = 0;
			self.JoinStage = 0;
			// Reset clears the claim flags as a whole, not only a tier range.
			Theme.BonusFlag.Reset(self);
		}

		#region 魔渊鏖战

		/// <summary>
		/// 路线（1 到 3）的关卡记录为 等级 * 100 + 已过波数（role_oper 重置路线时写 100：1 级、0 波）；没有记录时同重置后。
		/// 已通关（5 波）的等级读作下一级、0 波（通关记 等级 * 15000 分，同下一级 0 波；猜测）
		/// </summary>
		public static (int, int) GetVoidClashNewLevel(this VoidClashBattle self, int index)
		{
			// Any index other than 1 or 2 reads route 3.
			int value = index == 1 ? self.NewLevel1 : index == 2 ? self.NewLevel2 : self.NewLevel3;
			if (value <= 0)
			{
				// No record reads the same as a fresh reset: level 1, wave 0.
				value = 100;
			}
			// 305 becomes 400 and reads as (4, 0), and 307 also becomes 400; 203 stays and reads
			// as (2, 3).
			if (value % 100 >= 5)
			{
				value = value / 100 * 100 + 100;
			}
			return (value / 100, value % 100);
		}

		/// <summary>
		/// 记下路线的关卡等级与已过波数（通关为 5 波）
		/// </summary>
		public static void AddVoidClashNewLevel(this VoidClashBattle self, int index, int wave, int level)
		{
			// Level 3 after all 5 waves stores 305; an index outside 1 to 3 writes nothing.
			int value = level * 100 + wave;
			switch (index)
			{
				case 1:
					self.NewLevel1 = value;
					break;
				case 2:
					self.NewLevel2 = value;
					break;
				case 3:
					self.NewLevel3 = value;
					break;
			}
		}

		public static int GetVoidClashNewScore(this VoidClashBattle self, int index)
		{
			return index == 1 ? self.NewScore1 : index == 2 ? self.NewScore2 : self.NewScore3;
		}

		/// <summary>
		/// 路线积分只记最高值，返回是否改动
		/// </summary>
		public static bool SetVoidClashNewScore(this VoidClashBattle self, int index, int score)
		{
			// An equal score is not stored and returns false; an index outside 1 to 3 also returns
			// false.
			if (score <= self.GetVoidClashNewScore(index))
			{
				return false;
			}

			switch (index)
			{
				case 1:
					self.NewScore1 = score;
					return true;
				case 2:
					self.NewScore2 = score;
					return true;
				case 3:
					self.NewScore3 = score;
					return true;
			}
			return false;
		}

		/// <summary>
		/// 排行积分：三条路线积分之和与重置前记下的最高和（MaxScore）中较大的
		/// </summary>
		public static int GetVoidClashMaxScore(this VoidClashBattle self)
		{
			int total = self.NewScore1 + self.NewScore2 + self.NewScore3;
			// Route scores 100, 200 and 300 sum to 600, which beats a MaxScore of 500; with
			// MaxScore 700, 700 is returned.
			return total > self.MaxScore ? total : self.MaxScore;
		}

		/// <summary>
		/// 第 bossIndex（1 起）个BOSS的士气
		/// </summary>
		public static int GetVoidClashAutoLevel(this VoidClashBattle self, int bossIndex)
		{
			var list = self.AutoLevel;
			// bossIndex is 1-based; a null list or an index out of range gives 0.
			return list != null && bossIndex >= 1 && bossIndex <= list.Count ? list[bossIndex - 1] : 0;
		}

		#endregion

		/// <summary>
		/// 回归活动是否在回归期内：从回归（StartupTime）到结束（DownTime）之前
		/// </summary>
		public static bool IsInStartupState(this ThemeWelcomeBackBase self)
		{
			int now = DateMgr.Game.Now;
			// StartupTime 0 means the period never began; DownTime itself is already outside the
			// period.
			return self.StartupTime > 0 && now >= self.StartupTime && now < self.DownTime;
		}
	}
}
