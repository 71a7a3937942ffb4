/*
 * Encodes timer states as plain ints: a battle state is the stage number itself, a balance state
 * adds bit 16, and GetStage masks the stage back out.
 */
namespace ETHotfix
{
	/// <summary>
	/// 活动BOSS（世界BOSS）计时器状态，同 BossRiseBattleState：低 4 位为轮数（Stage），16 为结算标记；
	/// 补充计时器（FillTimer）的状态为补充阶段（1 起，CommonConfig.ThemeBossFills 的序号），0 为未到补充
	/// </summary>
	public static class ThemeBossTimerState
	{
		public const int BalanceFlag = 16;

		public static int GetBattleState(int stage)
		{
			return stage;
		}

		public static int GetBalanceState(int stage)
		{
			return BalanceFlag | stage;
		}

		public static int GetStage(int state)
		{
			return state & 15;
		}

		/// <summary>
		/// 只有轮数、没有其它标记的状态为战斗（周年争夺赛的阵营分配状态带自己的标记，不算战斗）
		/// </summary>
		public static bool IsBattleState(int state)
		{
			// For stage 3 the balance state 19 masks to 3, so it differs from its stage and is not
			// a battle; state 0 is excluded too.
			return state > 0 && state == GetStage(state);
		}

		public static bool IsBalanceState(int state)
		{
			return (state & BalanceFlag) != 0;
		}

		/// <summary>
		/// 本轮排行从本轮战斗开始
		/// </summary>
		public static int GetRankStartState(int state)
		{
			return GetBattleState(GetStage(state));
		}

		public static int GetFillStep(int state)
		{
			return state > 0 ? state : 0;
		}
	}
}
