namespace ETModel
{
	/// <summary>
	/// 排行刷新周期 (a ranking board's Period). Forever (99: one board, no date in its key),
	/// Limited (98: the board's own start time) and Daily (1: the area training board and its
	/// service boards) follow from the boards; the other numbers are guessed.
	/// </summary>
	public static class TimePeriod
	{
		public const int Daily = 1;
		public const int Weekly = 2;	// guessed
		public const int Monthly = 3;	// guessed
		public const int Yearly = 4;	// guessed
		public const int Limited = 98;
		public const int Forever = 99;
	}
}
