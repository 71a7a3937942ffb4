/*
 * Builds the rally rush chain timer, then derives each round's seed and the cars' rankings from
 * it. CreateTimer adds state 1 at the start, then for each day an opening state one second into
 * the day, followed by one state per round. GenerateSeeds reads each round's time back from that
 * timer by the same state value, so a round's seed depends on its settle time.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 拉力赛竞猜的时间线与随机：开始时清数据（状态 1），每天开盘（100、210、320），每天 10 轮竞猜结算
	/// （状态见 RallyRushState）；每轮的比赛种子和名次都由结算时间算出，客户端拿种子演示、服务器按同一种子结算
	/// </summary>
	public static class RallyRushConfig
	{
		/// <summary>
		/// 竞猜天数（30 轮，每天 10 轮，GetMatchSeed 的上限）
		/// </summary>
		public const int Days = 3;

		/// <summary>
		/// 每天第一轮的结算时间（当天开始后的秒数）与轮间隔（guessed: no file shows them）
		/// </summary>
		public const int FirstRoundTime = 10 * 3600;
		public const int RoundInterval = 3600;

		public static ChainTimer CreateTimer(long startTime, int duration)
		{
			var timer = ChainTimer.Create("RallyRush").SetTime(startTime).ConfigSkipNode(true);
			timer.AddNode(0, 1);
			// The smaller of Days and duration is used, so a duration of 2 lays out days 1 and 2
			// only.
			int days = System.Math.Min(Days, duration);
			for (int day = 1; day <= days; day++)
			{
				// Offsets are seconds after startTime, and the long literal keeps the product in
				// long. On day 2, round 1 sits at 86400 + 36000 = 122400.
				long dayStart = (day - 1) * 86400L;
				// The opening state is day * 100 + (day - 1) * RoundsPerDay; for day 2 that is 200
				// + RoundsPerDay.
				timer.AddNode(dayStart + 1, day * 100 + (day - 1) * RallyRushState.RoundsPerDay);
				for (int i = 1; i <= RallyRushState.RoundsPerDay; i++)
				{
					// Rounds are numbered straight through the days, so day 2, i = 1 is round
					// RoundsPerDay + 1.
					int round = (day - 1) * RallyRushState.RoundsPerDay + i;
					timer.AddNode(dayStart + FirstRoundTime + (i - 1) * RoundInterval, RallyRushState.GetRoundState(round));
				}
			}
			return timer;
		}

		/// <summary>
		/// 一轮比赛的种子：由该轮结算时间决定
		/// </summary>
		public static int GenerateSeed(long balanceTime)
		{
			using (RandomX random = RandomX.Get(balanceTime))
			{
				return random.Next(1, int.MaxValue);
			}
		}

		/// <summary>
		/// 全部轮次的种子（第 r 轮在 r - 1）
		/// </summary>
		public static int[] GenerateSeeds(ChainTimer timer)
		{
			int count = Days * RallyRushState.RoundsPerDay;
			int[] seeds = new int[count];
			for (int round = 1; round <= count; round++)
			{
				// The time is looked up by the same GetRoundState value that CreateTimer gave that
				// round's node.
				seeds[round - 1] = GenerateSeed(timer.GetStateTime(RallyRushState.GetRoundState(round)));
			}
			return seeds;
		}

		/// <summary>
		/// 各赛车（下标 = 竞猜结果 - 1）的名次（0 起，对应 CommonConfig.RallyRushScores 的下标）
		/// </summary>
		public static int[] GetRankings(RandomX random)
		{
			int count = CommonConfig.RallyRushScores.Length;
			int[] rankings = new int[count];
			for (int i = 0; i < count; i++)
			{
				rankings[i] = i;
			}
			// The array starts as 0 to count - 1 and is then reordered in place by
			// random.Disorder.
			random.Disorder(rankings);
			return rankings;
		}
	}
}
