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
	}
}
