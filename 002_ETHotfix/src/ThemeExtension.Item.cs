using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeExtension
	{
		/// <summary>
		/// 主题积分道具: the item is not stored; it adds to the progress of each theme of the role that
		/// counts it (ThemesConfig.ScoreItem), as ActivityExtension.AddActivityItem does for an
		/// activity.
		/// </summary>
		public static void AddThemeItem(this Role self, int classId, int amount, string logFrom, int magicType = 0)
		{
			List<int> ids = ThemesConfigCategory.Instance.GetIDByItem(classId);
			if (ids == null)
			{
				return;
			}
			foreach (int id in ids)
			{
				Theme theme = self.GetTheme(id);
				if (theme != null)
				{
					theme.AddThemeItem(self, classId, amount, logFrom, magicType);
				}
			}
		}

		public static void AddThemeItem(this Theme self, Role role, int classId, int amount, string logFrom, int magicType = 0)
		{
			self.ProgValue += amount;
			// The running total after the add is logged as the item number.
			role.AddReward(classId, amount, magicType);
			LogUtil.LogItem(role, classId, self.ProgValue, amount, logFrom);
		}
	}
}
