using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The per-theme record helpers that ThemeComponentSystem and the theme handlers call, over the
	/// packed values their Model records declare.
	/// </summary>
	public static partial class ThemeExtension
	{
		#region 双幸福大海

		public static bool GetKuroshioDailyValue(this ThemeKuroshio self, int index)
		{
			return ThemeKuroshio.DailyValue.Check(self, index);
		}

		public static void SetKuroshioDailyValue(this ThemeKuroshio self, int index, bool flag = true)
		{
			ThemeKuroshio.DailyValue.Set(self, index, flag);
		}

		public static bool GetKuroshioJoyDailyValue(this ThemeKuroshioJoy self, int index)
		{
			return ThemeKuroshioJoy.DailyValue.Check(self, index);
		}

		public static void SetKuroshioJoyDailyValue(this ThemeKuroshioJoy self, int index, bool flag = true)
		{
			ThemeKuroshioJoy.DailyValue.Set(self, index, flag);
		}

		#endregion

		#region 末世塔

		/// <summary>
		/// The stage's star bits (bit i: star i won), MaxStar wide.
		/// </summary>
		public static int GetTohnoTowerFlagValue(this ThemeTohnoTower self, int stage)
		{
			return ThemeTohnoTower.StarFlagValue.Get(self, stage);
		}

		public static void SetTohnoTowerFlagValue(this ThemeTohnoTower self, int stage, int value)
		{
			ThemeTohnoTower.StarFlagValue.Set(self, stage, value);
		}

		/// <summary>
		/// The first stage is open; a later one once the stage before it has been won (a star).
		/// Guessed from the callers: no file shows the unlock rule.
		/// </summary>
		public static bool CheckTohnoTowerUnlock(this ThemeTohnoTower self, int stage)
		{
			var first = self.GetFirstConfig();
			if (first == null || stage <= first.No)
			{
				return true;
			}
			return self.GetTohnoTowerFlagValue(stage - 1) != 0;
		}

		#endregion

		#region 心愿单

		// The chosen wishes are bits of SelectBonus by config No, as Theme_IceSnowWish reads them.

		public static bool CheckBonusSelect(this IceSnowWish self, int no)
		{
			return self.SelectBonus.CheckBit(no);
		}

		public static void SetBonusSelect(this IceSnowWish self, int no, bool flag = true)
		{
			int bits = self.SelectBonus;
			bits.SetBit(no, flag);
			self.SelectBonus = bits;
		}

		public static int GetSelectedCount(this IceSnowWish self)
		{
			return self.SelectBonus.GetBitsCount();
		}

		public static bool CheckBonusSelect(this SpringOutingWish self, int no)
		{
			return self.SelectBonus.CheckBit(no);
		}

		public static void SetBonusSelect(this SpringOutingWish self, int no, bool flag = true)
		{
			int bits = self.SelectBonus;
			bits.SetBit(no, flag);
			self.SelectBonus = bits;
		}

		public static int GetSelectedCount(this SpringOutingWish self)
		{
			return self.SelectBonus.GetBitsCount();
		}

		// The first wish comes only with a charge (Theme_IceSnowWish.RoleRecordCharged picks it):
		// it can't be picked or dropped by hand.
		public static bool CheckBonusLock(this IceSnowWish self, int id)
		{
			return id == self.GetFirstConfig()?.Id;
		}

		public static bool CheckBonusLock(this SpringOutingWish self, int id)
		{
			return id == self.GetFirstConfig()?.Id;
		}

		// How many wishes may be picked at once. The number (3) is guessed from the callers.
		public static int GetSelectBonusCount(this IceSnowWish self)
		{
			return 3;
		}

		public static int GetSelectBonusCount(this SpringOutingWish self)
		{
			return 3;
		}

		#endregion
		#region 自选礼包

		// The pools chosen for a tier's custom slots: SelectCustom[no][slot] = pool id (layout guessed;
		// slots count from 1, one per entry of the tier's Custom, as GiftPack's).
		public static int GetCustom(this ThemeCustomGift self, int no, int slot)
		{
			return self.SelectCustom?.QueryData(no.ToString())?.QueryInt(slot.ToString()) ?? 0;
		}

		/// <summary>
		/// Every custom slot of tier no has its pool chosen.
		/// </summary>
		public static bool CheckFillCustom(this ThemeCustomGift self, int no)
		{
			int[] custom = self.GetConfig(no)?.Custom;
			for (int slot = 1; custom != null && slot <= custom.Length; slot++)
			{
				if (self.GetCustom(no, slot) <= 0)
				{
					return false;
				}
			}
			return true;
		}

		#endregion
		#region 金牌转盘

		/// <summary>
		/// The luck gathered on a wheel type, kept in LuckData by type.
		/// </summary>
		public static int GetWheelLuck(this ThemeWheel self, int type)
		{
			var data = self.LuckData;
			return data == null ? 0 : data.QueryInt(type.ToString());
		}

		public static void SetWheelLuck(this ThemeWheel self, int type, int luck)
		{
			var data = self.LuckData ?? new DData();
			data.Set(type.ToString(), luck);
			self.LuckData = data;
		}

		/// <summary>
		/// The times a big reward (by its draw table id) was won, kept in BigRewardData.
		/// </summary>
		public static void AddBigRewardTimes(this ThemeWheel self, int drawId, int num)
		{
			var data = self.BigRewardData ?? new DData();
			data.Set(drawId.ToString(), data.QueryInt(drawId.ToString()) + num);
			self.BigRewardData = data;
		}

		// The wheel rows (No = a draw row's Group: Cond the draws to the guarantee, Cond2 the times its
		// big reward may be won, 0 for no limit; meaning of Cond2 guessed) and the draw rows.
		public static ThemeWheelConfigCategory GetWheelConfigCategory(this ThemeWheel self)
		{
			return ThemeWheelConfigCategory.Instance;
		}

		public static ThemeWheelDrawConfigCategory GetWheelDrawConfigCategory(this ThemeWheel self)
		{
			return ThemeWheelDrawConfigCategory.Instance;
		}

		/// <summary>
		/// The big reward the player selected (SelectedRewardId), null for none.
		/// </summary>
		public static ThemeWheelDrawConfig GetSelectedRewardConfig(this ThemeWheel self)
		{
			return self.SelectedRewardId > 0 ? self.GetWheelDrawConfigCategory()?.Get(self.SelectedRewardId) : null;
		}

		/// <summary>
		/// The wheel of the selected big reward.
		/// </summary>
		public static ThemeConfig GetSelectedWheelConfig(this ThemeWheel self)
		{
			var reward = self.GetSelectedRewardConfig();
			return reward == null ? null : self.GetWheelConfigCategory()?.GetConfig(reward.Group, 0);
		}

		/// <summary>
		/// The big reward (draw row id) was won as often as its wheel allows.
		/// </summary>
		public static bool IsBigRewardLimited(this ThemeWheel self, int drawId)
		{
			var draw = self.GetWheelDrawConfigCategory()?.Get(drawId);
			var wheel = draw == null ? null : self.GetWheelConfigCategory()?.GetConfig(draw.Group, 0);
			if (wheel == null || wheel.Cond2 <= 0)
			{
				return false;
			}
			return (self.BigRewardData?.QueryInt(drawId.ToString()) ?? 0) >= wheel.Cond2;
		}

		#endregion
		#region 嘉年华翻牌

		/// <summary>
		/// The pool id of the card at index.
		/// </summary>
		public static int GetCardValue(this CarnivalCard self, int index)
		{
			return CarnivalCard.CardValue.Get(self, index);
		}

		public static void SetCardFinish(this CarnivalCard self, int index, bool flag = true)
		{
			CarnivalCard.CardFlag.Set(self, index, flag);
		}

		public static void AddDailyCardNum(this CarnivalCard self, int type, int num)
		{
			CarnivalCard.DailyCardNum.Add(self, type, num);
		}

		public static void AddTotalCardNum(this CarnivalCard self, int type, int num)
		{
			CarnivalCard.TotalCardNum.Add(self, type, num);
		}

		#endregion

		#region 情人节答题

		/// <summary>
		/// The pool id of the question at index.
		/// </summary>
		public static int GetQuestionValue(this ValentineQuestion self, int index)
		{
			return ValentineQuestion.QuestionValue.Get(self, index);
		}

		public static bool IsQuestionFinish(this ValentineQuestion self, int index)
		{
			return ValentineQuestion.QuestionFlag.Check(self, index);
		}

		public static void SetQuestionFinish(this ValentineQuestion self, int index, bool flag = true)
		{
			ValentineQuestion.QuestionFlag.Set(self, index, flag);
		}

		/// <summary>
		/// The answer shown at place index (1..4) of the shuffled answers.
		/// </summary>
		public static int GetRandomList(this ValentineQuestion self, int index)
		{
			return ValentineQuestion.RandomList.Get(self, index);
		}

		#endregion
		#region 新春签到

		/// <summary>
		/// 第 day 天（活动第一天为 0）已签到
		/// </summary>
		public static bool CheckDailyReward(this ThemeNewSpringSign self, int day)
		{
			return ThemeNewSpringSign.DailyValue.Check(self, day);
		}

		/// <summary>
		/// 累计签到天数达到 days
		/// </summary>
		public static bool CheckStepReward(this ThemeNewSpringSign self, int days)
		{
			return ThemeNewSpringSign.DailyValue.TotalTrue(self, self.GetMaxNo()) >= days;
		}

		/// <summary>
		/// 今天签到：记下活动开始后的第几天（第一天为 0）
		/// </summary>
		public static void OnSign(this ThemeNewSpringSign self)
		{
			var day = (DateMgr.Game.GetDayStartTime() - DateMgr.Game.GetDayStartTime(self.StartTime)) / 86400;
			if (day >= 0)
			{
				ThemeNewSpringSign.DailyValue.Set(self, day, true);
			}
		}

		#endregion
		#region 房间装饰

		/// <summary>
		/// 刷新钻石任务：换下 task 所在的任务栏（0 到 DailyTaskCount - 1），随机一个不在任务栏中的任务（栏位，新任务）；
		/// task 不在任务栏时用第一栏（guessed）
		/// </summary>
		public static (int, int) GetRandomTask(this IceSnowHouse self, int task)
		{
			int slot = 0;
			var current = new List<int>();
			for (int i = 0; i < IceSnowHouse.DailyTaskCount; i++)
			{
				int id = IceSnowHouse.DiamondTaskFlag.Get(self, i);
				current.Add(id);
				if (id == task)
				{
					slot = i;
				}
			}
			var candidates = new List<int>();
			var tasks = self.GetTasks();
			if (tasks != null)
			{
				foreach (var id in tasks.Keys)
				{
					if (id != task && !current.Contains(id))
					{
						candidates.Add(id);
					}
				}
			}
			return (slot, candidates.Count == 0 ? task : candidates[RandomX.I.Next(candidates.Count)]);
		}

		/// <summary>
		/// 任务进度归 0
		/// </summary>
		public static void ClearDiamondTasskProg(this IceSnowHouse self, int task)
		{
			Theme.TaskProgValue.Set(self, task, 0);
		}

		#endregion
		#region 活动BOSS

		/// <summary>
		/// 每日挑战次数：免费次数加购买次数。The free count (3) is guessed from the daily boss
		/// (RoleExtension.GetDailyBossFreeCount), whose error keys this check shares.
		/// </summary>
		public static int GetMaxTimes(this ThemeBoss self)
		{
			return 3 + self.BattleBuy;
		}

		#endregion
		#region 武魂召唤

		/// <summary>
		/// The draws the pass (tier 0) adds when bought: its Cond (column meaning guessed).
		/// </summary>
		public static int GetVipBonusDrawTimes(this ThemeHeroDraw self)
		{
			return self.GetConfig(0)?.Cond ?? 0;
		}

		/// <summary>
		/// The draws left that diamonds may pay for: the kept count and those the pass added.
		/// </summary>
		public static int GetLeftDrawTimes(this ThemeHeroDraw self)
		{
			return self.LeftDrawTimes + self.VipDrawTimes;
		}

		/// <summary>
		/// 周年争夺赛一次挑战的阵营积分：每百万伤害1分（同活动BOSS的目标伤害以百万计，ZTheme_ThemeBoss；比例为推测）
		/// </summary>
		public static int GetAnniversaryGameScore(long damage)
		{
			return (int)System.Math.Min(damage / MathUtil.Pow(6), int.MaxValue);
		}

		#endregion
		#region 一元抽奖

		/// <summary>
		/// 本服可参加战区的幸运码兑换：开服天数已满主题的 DistDays（ThemesConfig.IsDistDayLimit，错误键为 Limit）
		/// </summary>
		public static bool CanJoin(this ThemeLuckyCode self)
		{
			return !self.GetConfig().IsDistDayLimit(GameWorld.I.Game);
		}

		#endregion
		#region 小游戏

		/// <summary>
		/// 小游戏的参与截止时间：活动结束前3小时（同 CMD_KUROSHIO_START_BATTLE 与中秋叠叠乐购买的截止）
		/// </summary>
		public static long GetJoinLimitTime(this Theme self)
		{
			return self.EndTime - 3 * 3600;
		}

		// 每日挑战次数：免费次数加购买次数。The free count (3) is guessed, as for the theme boss above.

		public static int GetMaxTimes(this BossRelayBattle self)
		{
			return 3 + self.BuyTimes;
		}

		/// <summary>
		/// 跨服清剿某阶段的 BOSS 与等级：主题表中 No 为该阶段的一行，Cond 为 BOSS、Cond2 为等级（列的含义为推测）
		/// </summary>
		public static (int, int) GetBossRiseBattleData(this BossRelayBattle self, int stage)
		{
			var config = self.GetConfig(stage);
			return config == null ? (0, 0) : (config.Cond, config.Cond2);
		}

		public static int GetMaxTimes(this DodgeBall self)
		{
			return 3 + self.BuyTimes;
		}

		public static int GetMaxTimes(this PaperKite self)
		{
			return 3 + self.BuyTimes;
		}

		public static int GetMaxTimes(this MidAutumnStack self)
		{
			return 3 + self.BuyTimes;
		}

		public static int GetMaxTimes(this ValentineQuestion self)
		{
			return 3 + self.BuyTimes;
		}

		public static int GetMaxTimes(this YummyFlappy self)
		{
			return 3 + self.BuyTimes;
		}

		public static int GetMaxTimes(this YummySynthesis self)
		{
			return 3 + self.BuyTimes;
		}

		public static int GetMaxTimes(this BubbleDragon self)
		{
			return 3 + self.BuyTimes;
		}

		public static int GetMaxTimes(this ThemeJumpMapGame self)
		{
			return 3 + self.BuyTimes;
		}

		public static int GetMaxTimes(this ThemeMergeBigWatermelon self)
		{
			return 3 + self.BuyTimes;
		}

		#endregion
		#region 回归活动

		/// <summary>
		/// 第 day 天的登录奖励可否领取：该天有配置、已登录（LogInFlag）且未领取（按配置 Id 记，同领奖处）；可领时为 null
		/// </summary>
		public static string CheckSignReward(this ThemeWelcomeBackSign self, int day)
		{
			var config = self.GetConfig(day);
			if (config == null)
			{
				return "Data_Error";
			}
			if (!ThemeWelcomeBackSign.LogInFlag.Check(self, day))
			{
				return "Activity_NotFinish";
			}
			if (self.IsBonused(config.Id))
			{
				return "Activity_Bonused";
			}
			return null;
		}

		/// <summary>
		/// 每天的回归登录奖励（各天配置相同，取第一档）
		/// </summary>
		public static List<BonusInfo> GetWelcomeBackDailyBonusOneDay(this ThemeWelcomeBackDaily self)
		{
			return self.GetFirstConfig()?.GetBonusInfos();
		}

		#endregion
	}
}
