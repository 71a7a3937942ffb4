using ETModel;

namespace ETHotfix
{
	public static class ThemeExtension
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
			int now = DateMgr.Game.Now;
			if (self.StartTime > 0 && now < self.StartTime)
				return true;
			if (self.EndTime > 0 && self.EndTime <= now)
				return true;

			return false;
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
		/// 回归活动是否在回归期内：从回归（StartupTime）到结束（DownTime）之前
		/// </summary>
		public static bool IsInStartupState(this ThemeWelcomeBackBase self)
		{
			int now = DateMgr.Game.Now;
			return self.StartupTime > 0 && now >= self.StartupTime && now < self.DownTime;
		}
	}
}
