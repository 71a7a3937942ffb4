/*
 * Rally match helpers keep per-arena values, the weaken count and best stars, in the
 * RallyMatch.Weaken and Arena slot stores. They address those stores through one flat index built
 * from round and rank by GetMatchIndex. They also price weakens and challenges and tell whether
 * the match ranks by zone.
 */
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeExtension
	{
		/// <summary>
		/// 某轮某名次（1 起）的擂台在 Weaken/Arena 中的位置：每轮 MATCHROLECOUNT 个（guessed）
		/// </summary>
		private static int GetMatchIndex(int round, int rank)
		{
			// Round 1 fills slots 1 to MATCHROLECOUNT and each later round follows on; if
			// MATCHROLECOUNT were 3, round 2 rank 1 would be slot 4.
			return (round - 1) * RallyMatch.MATCHROLECOUNT + rank;
		}

		/// <summary>
		/// 跨服比赛：活动排行是战区排行（RankConfig.IsZone）
		/// </summary>
		public static bool IsCrossMatch(this RallyMatch self)
		{
			// A missing category or rank row counts as not cross-server.
			var config = RankConfigCategory.Instance?.Get(self.GetConfig().RankType);
			return config != null && config.IsZone;
		}

		public static int GetWeaken(this RallyMatch self, int round, int rank)
		{
			return RallyMatch.Weaken.Get(self, GetMatchIndex(round, rank));
		}

		public static void AddWeaken(this RallyMatch self, int round, int rank, int value)
		{
			RallyMatch.Weaken.Add(self, GetMatchIndex(round, rank), value);
		}

		/// <summary>
		/// 第 wt 次（0 起）钻石削弱的价格：每次多 20 钻，最多 200（guessed）
		/// </summary>
		public static int GetWeakenCost(this RallyMatch self, int wt)
		{
			// wt 0 costs 20 and wt 4 costs 100; from wt 9 on it stays at 200.
			return System.Math.Min(20 * (wt + 1), 200);
		}

		/// <summary>
		/// 非星级关卡一次挑战的钻石（50，guessed）
		/// </summary>
		public static int GetChallengeCost(this RallyMatch self)
		{
			return 50;
		}

		/// <summary>
		/// 记下擂台的星数（只取更高的）
		/// </summary>
		public static void SetArena(this RallyMatch self, int round, int rank, int star)
		{
			int index = GetMatchIndex(round, rank);
			// An equal or lower star count is ignored, so a weaker replay never lowers the record.
			if (RallyMatch.Arena.Get(self, index) < star)
			{
				RallyMatch.Arena.Set(self, index, star);
			}
		}

		/// <summary>
		/// 一轮各擂台的星数之和
		/// </summary>
		public static int GetMatchRoundStar(this RallyMatch self, int round)
		{
			int star = 0;
			for (int rank = 1; rank <= RallyMatch.MATCHROLECOUNT; rank++)
			{
				star += RallyMatch.Arena.Get(self, GetMatchIndex(round, rank));
			}
			return star;
		}
	}
}
