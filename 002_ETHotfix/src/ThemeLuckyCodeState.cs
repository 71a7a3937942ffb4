namespace ETHotfix
{
	/// <summary>
	/// 幸运码计时器状态：高位为期数（Stage，0 为计时器的起始节点），低 4 位为本期阶段：
	/// 开启兑换、结算（抽奖）、显示结果（1/2/3，同 AreaThemesDomain 的 StateExchange/StatePrize/StateDisplay）。
	/// The layout (stage &lt;&lt; 4 | step) is guessed from the callers; no file shows it.
	/// </summary>
	public static class ThemeLuckyCodeState
	{
		public const int Exchange = 1;
		public const int Balance = 2;
		public const int Display = 3;

		public static int GetStage(int state)
		{
			return state >> 4;
		}

		public static int GetState(int state)
		{
			return state & 15;
		}

		/// <summary>
		/// 本期的准备节点（阶段 0：本期开始、开启兑换之前），其时间决定本期的号码密表（guessed）
		/// </summary>
		public static int GetPrepareState(int stage)
		{
			return stage << 4;
		}
	}
}
