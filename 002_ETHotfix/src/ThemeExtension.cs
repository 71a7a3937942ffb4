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
