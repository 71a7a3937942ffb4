namespace ETHotfix
{
	/// <summary>
	/// Daily task ids (Role.AddDailyTaskProg).
	/// </summary>
	public static class DailyTaskType
	{
		// Numbers guessed from the callers (other callers pass 2, 7, 20 and 23 as numbers).
		public const int LODE_COLLECT_COUNT = 24;
		public const int Unit_Develop_Hero = 25;
		public const int WatchAds = 26;
	}
}
