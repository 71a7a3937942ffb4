namespace ETHotfix
{
	/// <summary>
	/// 周年争夺赛计时器状态：活动BOSS的状态（ThemeBossTimerState）之外，每轮开头有阵营分配状态（32 | 轮数）
	/// </summary>
	public static class AnniversaryGameTimerState
	{
		/// <summary>
		/// guessed: the next free bit after ThemeBossTimerState.BalanceFlag
		/// </summary>
		public const int AssignFlag = 32;

		public static int GetAssignState(int stage)
		{
			return AssignFlag | stage;
		}

		public static bool IsAssignState(int state)
		{
			return (state & AssignFlag) != 0;
		}
	}
}
