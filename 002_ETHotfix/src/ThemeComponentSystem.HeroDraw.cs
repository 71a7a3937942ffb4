/*
 * Theme draw commands. The hero and wish draws validate first, then share DrawThemeHeroes, which
 * pays with the free single draw, the theme item or diamonds. It then runs the theme pool draw and
 * updates the theme's counters. The shape draw spends the theme item through DoDraw. The assign
 * pair settles accrued output with Balance before changing assignments or paying that output out
 * as the theme item.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		/// <summary>
		/// 武魂召唤：抽 1 或 10 次（活动的英雄卡池，DrawType.Theme）
		/// </summary>
		public static async ETTask<DData> CMD_THEME_HERO_DRAW(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeHeroDraw>(args.QueryInt("id"));
			int times = args.QueryInt("num");
			string err = CheckHeroDraw(self, role, theme, times);
			if (err != null)
			{
				return ResponseUtil.CommonError(err);
			}
			return DrawThemeHeroes(role, theme, times, 0);
		}

		/// <summary>
		/// 许愿召唤：同武魂召唤，心愿英雄（ProgValue）为定轨卡
		/// </summary>
		public static async ETTask<DData> CMD_THEME_WISH_DRAW(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeWishDraw>(args.QueryInt("id"));
			int times = args.QueryInt("num");
			string err = CheckWishDraw(self, role, theme, times);
			if (err != null)
			{
				return ResponseUtil.CommonError(err);
			}
			var result = DrawThemeHeroes(role, theme, times, theme.ProgValue);
			ThemeWishDraw.DrawTimesValue.Add(theme, 0, times);
			return result;
		}

		/// <summary>
		/// 付费（免费单抽：FreeDraw 记下已用，同 CheckHeroDraw 放行未用时的单抽；道具，道具不足时在剩余次数内每抽 270 钻）后抽卡
		/// </summary>
		private static DData DrawThemeHeroes(Role role, ThemeHeroDraw theme, int times, int specialCard)
		{
			var config = theme.GetConfig();
			// Only a single draw can be free, and only while FreeDraw is unset, so a ten-draw
			// always pays.
			bool free = times == 1 && !theme.FreeDraw;
			if (free)
			{
				theme.FreeDraw = true;
			}
			else if (role.CheckCostX(config.GetItem(), times) == null)
			{
				role.CostItem(config.GetItem(), times, config.Name);
			}
			else
			{
				role.UseDiamond(times * 270, config.Name);
				int left = times;
				// Diamond draws use up LeftDrawTimes first and take the rest from VipDrawTimes.
				// For example, 10 draws with 3 left leave LeftDrawTimes at 0 and take 7 from
				// VipDrawTimes.
				int kept = Math.Min(left, theme.LeftDrawTimes);
				theme.LeftDrawTimes -= kept;
				theme.VipDrawTimes -= left - kept;
			}

			var param = new DrawParam(theme.LastHeroGuardTimes, 0);
			param.ThemeId = theme.ID;
			param.SpecialCard = specialCard;
			param.IsFree = free;
			DData result = role.TryDraw(DrawType.Theme, times, ref param, config.Name);
			// Writes back the NormalTimes that TryDraw left in param, which the next draw starts
			// from as LastHeroGuardTimes.
			theme.LastHeroGuardTimes = param.NormalTimes;
			theme.ProgValue2 += times;
			theme.DailyDrawTimes += times;
			DData bonus = role.ExportBonus();
			if (bonus != null)
			{
				result.Add("rewards", bonus);
			}
			return result;
		}

		/// <summary>
		/// 契物/王座锻造抽取：花活动道具，从活动的抽奖表（ThemeDrawPropConfig）中抽 num 次
		/// </summary>
		public static async ETTask<DData> CMD_THEME_SHAPE_DRAW(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme(args.QueryInt("id"));
			int num = args.QueryInt("num");
			if (theme == null || theme.IsExpired())
			{
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			}
			// Only counts of 1 or 10 are accepted, and anything else is refused before the item
			// check.
			if (num != 1 && num != 10)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			string err = role.CheckCostX(theme.GetConfig().GetItem(), num);
			if (err != null)
			{
				return ResponseUtil.CommonError(err);
			}
			if (!await DoDraw(self, role, theme, num, Array.Empty<int>()))
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			return new DData("bonus", role.ExportBonus());
		}

		/// <summary>
		/// 分配：先按旧的分配结算，再换上所派的至宝（normal）与契物（thrones）
		/// </summary>
		public static async ETTask<DData> CMD_THEME_ASSIGN_SET(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeAssign>(args.QueryInt("id"));
			if (theme == null || theme.IsExpired())
			{
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			}
			// Settling first credits the output earned under the old assignment before that
			// assignment is replaced.
			theme.Balance();
			// A missing array is stored as empty rather than null.
			theme.Normal = args.QueryIntArray("normal") ?? Array.Empty<int>();
			theme.Thrones = args.QueryIntArray("thrones") ?? Array.Empty<int>();
			return ResponseUtil.Success;
		}

		/// <summary>
		/// 领取分配累计的产出：结算后把 BalanceValue 个活动道具发给角色并清零
		/// </summary>
		public static async ETTask<DData> CMD_THEME_ASSIGN_GET(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeAssign>(args.QueryInt("id"));
			if (theme == null || theme.IsExpired())
			{
				return ResponseUtil.CommonError(ErrorCode.Activity_Over);
			}
			theme.Balance();
			if (theme.BalanceValue <= 0)
			{
				return ResponseUtil.CommonError(ErrorCode.Activity_NoBonus);
			}
			var config = theme.GetConfig();
			role.GiveBonus(config.GetItem(), theme.BalanceValue, config.Name);
			// Zeroed after payment so the same output cannot be claimed twice.
			theme.BalanceValue = 0;
			return new DData("bonus", role.ExportBonus());
		}
	}
}
