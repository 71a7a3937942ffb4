/*
 * Encodes a boss battle state as one int: the low four bits hold the stage and bit 16 marks the
 * balance phase. E.g. stage 2 gives battle state 2 and balance state 18, and GetStage(18) returns
 * 2.
 */
namespace ETHotfix
{
	/// <summary>
	/// 一期BOSS对抗
	/// Stage : 当期货，
	/// Battle : 对打时间
	/// Balance : 结算表彰
	/// </summary>
	public class BossRiseBattleState
	{
		public const int Null = 0;

		public const int Battle1 = 1;
		public const int Battle2 = 2;
		public const int Battle3 = 3;

		public const int Balance1 = 16 | 1;
		public const int Balance2 = 16 | 2;
		public const int Balance3 = 16 | 3;

		public static int GetBattleState(int stage)
		{
			return stage;
		}
		public static int GetBalanceState(int stage)
		{
			return 16 | stage;
		}

		public static int GetStage(int state)
		{
			return state & 15;
		}

		public static int GetRankStartState(int state)
		{
			return GetBattleState(GetStage(state));
		}
		public static int GetRankEndState(int state)
		{
			return GetBalanceState(GetStage(state));
		}
		public static bool IsBalance(int state)
		{
			return (state & 16) != 0;
		}
		public static bool IsBattle(int state)
		{
			// Null (0) also counts as a battle state here.
			return (state & 16) == 0;
		}
	}
}
