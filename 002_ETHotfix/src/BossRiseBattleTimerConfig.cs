/*
 * Builds the chained timer for the boss battle: three stages, each with a battle node and a
 * balance node that fires AheadBalanceTime before the stage's share of the duration ends.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// BOSS对抗障打/结算
	/// </summary>
	public class BossRiseBattleTimerConfig
	{
		/// <summary>
		/// 总共阶段数
		/// </summary>
		public const int Stage = 3;
		/// <summary>
		/// 提前结束时间
		/// </summary>
		public const int AheadBalanceTime = 3 * 3600;
		public static ChainTimer StartClient(BossRiseBattle theme, System.Action<ChainTimer> handler)
		{
			var timer = CreateTimer(theme.GetConfig(), theme.StartTime);
			timer.SetHandler(handler)
				.SetOffset(90)
				.ConfigDebug(true).ConfigSkipLoop(true).ConfigSkipNode(true).Start();
			return timer;
		}

		public static ChainTimer CreateTimer(ThemesConfig config, long startTime)
		{
			var count = Stage;
			var duration = config.Duration;
			// When duration does not split evenly by the stage count, each stage also waits one
			// extra 86400 unit after its balance node.
			var startOffset = duration % count != 0 ? 1 : 0;
			var timer = ChainTimer.Create("BossRiseBattle")
			.SetTime(startTime).ConfigSkipNode(true);

			var beginTime = 0;
			var battleTime = duration / count;
			for (int i = 1; i <= count; i++)
			{
				timer.AddNode(beginTime, BossRiseBattleState.GetBattleState(i));
				// E.g. duration 7: battleTime is 2 and startOffset is 1, so stage 1 balances at
				// 2×86400−10800 = 162000 and stage 2 starts at 162000+86400+10800 = 259200.
				beginTime += battleTime * 86400 - AheadBalanceTime;
				timer.AddNode(beginTime, BossRiseBattleState.GetBalanceState(i));
				beginTime += startOffset * 86400 + AheadBalanceTime;
			}

			return timer;
		}
	}
}
