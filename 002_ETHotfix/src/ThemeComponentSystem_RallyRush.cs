/*
 * Handles a rally rush betting request: it validates the vote list and packs it with width 4. When
 * the count of non-zero rounds changes, it re-splits the bet coins. It then copies the bets into
 * the role's theme and writes them live into the RallyRush module.
 */
using ETModel;
namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		private async static ETTask<DData> __RallyRush_Bettings(ThemeComponent self, Role role, DData args)
		{
			int id = args.QueryInt("id", 0);
			RallyRush theme = role.GetTheme<RallyRush>(id);
			var handler = self.GetHandler<Theme_RallyRush>(id);
			// The handler's Timer is passed to the validation below, so a handler without one is
			// rejected first.
			if (handler == null || handler.Timer == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			//只有一个参数 list，是个array 长度必须为 30，下标为比赛轮数，值为对应的押注数。下标大于比赛轮数的元素默认为 0
			var votes = args.QueryIntArray("list", false);
			var errTyp = self.CheckRallyRushEasy(role, theme, handler.Timer, votes);
			if (errTyp != null)
			{
				return ResponseUtil.CommonError(errTyp);
			}
			var array = new FragmentArray32(votes,4);
			var total = array.GetNonZeroCount();
			var dailyTimes = theme.DailyTimes;
			if (total != dailyTimes)
			{
				//比之前少的投注认为是免费投注
				var oldValue = dailyTimes + theme.GetTotalBetCoin();
				// The first six non-zero rounds go to BetCoin and the rest to SeniorBetCoin. For
				// example, DailyTimes 4 and GetTotalBetCoin 3 give oldValue 7, and a new total of
				// 2 sets BetCoin 4 and SeniorBetCoin 1.
				if (total >= 6)
				{
					theme.BetCoin = 0;
					theme.SeniorBetCoin = oldValue - total;
				}
				else
				{
					theme.BetCoin = 6 - total;
					theme.SeniorBetCoin = oldValue - 6;
				}
				theme.DailyTimes = total;
			}
			RallyRush.Bettings.Copy(theme, ref array);
			//游戏中直接写入投注信息
			var module = self.GetModule<RallyRushModule>("RallyRush");
			module.SetBetting(role, theme, votes);
			return ResponseUtil.Success;
		}
	}
}
