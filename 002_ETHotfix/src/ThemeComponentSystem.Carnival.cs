using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The checks of the carnival commands (ThemeComponentSystem.cs), in the form of the other
	/// theme checks (ThemeComponentSystem.7.cs).
	/// </summary>
	public static partial class ThemeComponentSystem
	{
		public static string CheckCarnivalDraw(this ThemeComponent self, Role role, Theme theme, int num)
		{
			if (theme == null || theme.IsExpired())
			{
				return ErrorCode.Activity_Over;
			}
			if (num <= 0)
			{
				return string.Empty;
			}
			ThemesConfig config = theme.GetConfig();
			return role.CheckCostX(config.GetItem(), num);
		}

		public static string CheckCarnivalCardStart(this ThemeComponent self, Role role, CarnivalCard theme, int level)
		{
			if (theme == null || theme.IsExpired())
			{
				return ErrorCode.Activity_Over;
			}
			if (level <= 0 || level > CarnivalCard.MAX_LEVEL)
			{
				return string.Empty;
			}
			if (level == CarnivalCard.MAX_LEVEL && theme.JoinTimes >= theme.GetMaxTimes())
			{
				return ErrorCode.Activity_NoTimes;
			}
			return null;
		}

		/// <summary>
		/// A sweep of a level: as a start of it.
		/// </summary>
		public static string CheckCarnivalCardAuto(this ThemeComponent self, Role role, CarnivalCard theme, int level)
		{
			return self.CheckCarnivalCardStart(role, theme, level);
		}

		/// <summary>
		/// A turned pair (0 for a miss): a game running, both cards on the board, apart and not matched yet.
		/// </summary>
		public static string CheckCarnivalCardVerify(this ThemeComponent self, Role role, CarnivalCard theme, int lhs, int rhs)
		{
			if (theme == null || theme.IsExpired())
			{
				return ErrorCode.Activity_Over;
			}
			if (theme.Level <= 0)
			{
				return ErrorCode.Data_Error;
			}
			if (lhs == 0 || rhs == 0)
			{
				return null;
			}
			int count = theme.GetCardCount(theme.Level);
			if (lhs < 0 || rhs < 0 || lhs > count || rhs > count || lhs == rhs || theme.IsCardFinish(lhs) || theme.IsCardFinish(rhs))
			{
				return ErrorCode.Data_Error;
			}
			return null;
		}

		public static string CheckCarnivalCardBalance(this ThemeComponent self, Role role, CarnivalCard theme)
		{
			if (theme == null || theme.IsExpired())
			{
				return ErrorCode.Activity_Over;
			}
			if (theme.Level <= 0)
			{
				return ErrorCode.Data_Error;
			}
			return null;
		}

		public static string CheckCarnivalCardBuy(this ThemeComponent self, Role role, CarnivalCard theme, int num)
		{
			if (theme == null || theme.IsExpired())
			{
				return ErrorCode.Activity_Over;
			}
			if (num <= 0)
			{
				return ErrorCode.Data_Error;
			}
			if (num > 10 - theme.BuyTimes)// 每日最多购买10次（同其他小游戏）
			{
				return ErrorCode.Activity_NoBuyTimes;
			}
			int cost = num * 50;// 购买单次50钻（同 CMD_CARNIVAL_CARD_BUY_TIMES）
			if (!role.CheckDiamond(cost))
			{
				return ErrorCode.NotEnough_Diamond;
			}
			return null;
		}
	}
}
