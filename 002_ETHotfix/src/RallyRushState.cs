namespace ETHotfix
{
	/// <summary>
	/// The rally rush timer's states: day * 100 + the rounds run so far, so a day opens on
	/// 100, 210, 320 (Theme_RallyRush passes these over) and round r (1..30, ten a day) is settled
	/// on its day's hundred plus r; 0 and 1 come before the first day. Layout read from
	/// Theme_RallyRush's states.
	/// </summary>
	public static class RallyRushState
	{
		public const int RoundsPerDay = 10;

		/// <summary>
		/// The rounds settled by the state.
		/// </summary>
		public static int GetRound(int state)
		{
			return state >= 100 ? state % 100 : 0;
		}

		/// <summary>
		/// The state that settles round.
		/// </summary>
		public static int GetRoundState(int round)
		{
			return ((round - 1) / RoundsPerDay + 1) * 100 + round;
		}
	}
}
