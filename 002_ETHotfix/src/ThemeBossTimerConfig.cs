using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 活动BOSS（世界BOSS）计时器：同 BossRiseBattleTimerConfig 把活动时长分成几轮，每轮战斗后提前结算；
	/// 每轮战斗开始后的补充计时器按天补充全服伤害（CommonConfig.ThemeBossFills）
	/// </summary>
	public static class ThemeBossTimerConfig
	{
		/// <summary>
		/// 总共轮数（guessed: no file shows it; taken from BossRiseBattleTimerConfig.Stage）
		/// </summary>
		public const int Stage = 3;

		/// <summary>
		/// 提前结算时间（guessed: as BossRiseBattleTimerConfig.AheadBalanceTime）
		/// </summary>
		public const int AheadBalanceTime = 3 * 3600;

		/// <summary>
		/// 补充间隔（guessed: one fill step per day of the round）
		/// </summary>
		public const int FillInterval = 86400;

		public static ChainTimer CreateTimer(ThemesConfig config, long startTime)
		{
			return AddStages(ChainTimer.Create("ThemeBoss").SetTime(startTime).ConfigSkipNode(true), config.Duration, 0);
		}

		/// <summary>
		/// 每轮（时长按天平均分，除不尽时每轮后空一天）的开头 assignTime 秒为 assignState(stage) 状态（没有时为 0），
		/// 然后战斗，在本轮结束前 AheadBalanceTime 秒结算
		/// </summary>
		internal static ChainTimer AddStages(ChainTimer timer, int duration, int assignTime, System.Func<int, int> assignState = null)
		{
			var startOffset = duration % Stage != 0 ? 1 : 0;
			var battleTime = duration / Stage;
			long beginTime = 0;
			for (int i = 1; i <= Stage; i++)
			{
				if (assignTime > 0 && assignState != null)
				{
					timer.AddNode(beginTime, assignState(i));
				}
				timer.AddNode(beginTime + assignTime, ThemeBossTimerState.GetBattleState(i));
				beginTime += battleTime * 86400 - AheadBalanceTime;
				timer.AddNode(beginTime, ThemeBossTimerState.GetBalanceState(i));
				beginTime += startOffset * 86400 + AheadBalanceTime;
			}
			return timer;
		}

		/// <summary>
		/// 从本轮战斗开始的时间起，第 n 个间隔后进入第 n 个补充阶段
		/// </summary>
		public static ChainTimer CreateFillTimer(long battleTime)
		{
			var timer = ChainTimer.Create("ThemeBossFill").SetTime(battleTime).ConfigSkipNode(true);
			for (int i = 1; i <= CommonConfig.ThemeBossFills.Length; i++)
			{
				timer.AddNode((long)i * FillInterval, i);
			}
			return timer;
		}

		/// <summary>
		/// 第 stage 轮战斗开始时是首服（serverTime 为其开服当天的开始时间）开服的第几天（开服当天为 1）
		/// </summary>
		public static int GetServerDay(ChainTimer timer, int stage, long serverTime)
		{
			long battleTime = timer.GetStateTime(ThemeBossTimerState.GetBattleState(stage));
			if (battleTime <= 0)
			{
				battleTime = timer.StartTime;
			}
			if (serverTime <= 0 || battleTime < serverTime)
			{
				return 1;
			}
			return (int)((battleTime - serverTime) / 86400) + 1;
		}
	}
}
