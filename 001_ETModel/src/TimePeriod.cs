namespace ETModel
{
	/// <summary>
	/// 排行刷新周期 (a ranking board's Period). Forever (99: one board, no date in its key) and
	/// Limited (98: the board's own start time) follow from the boards; Weekly (1) from the zone dan
	/// board 1003 (written under its weekly season's start, read under today), Monthly (2) from the zone abyss board beside the
	/// game's monthly one; Daily (0) and Yearly (3) are guessed.
	/// </summary>
	public static class TimePeriod
	{
		public const int Daily = 0;	// guessed
		public const int Weekly = 1;
		public const int Monthly = 2;
		public const int Yearly = 3;	// guessed
		public const int Limited = 98;
		public const int Forever = 99;
	}
}
