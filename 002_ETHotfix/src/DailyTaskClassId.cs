namespace ETHotfix
{
    /// <summary>
    /// Daily task kinds (Role.AddDailyTaskProg) explore counts.
    /// </summary>
    public static class DailyTaskClassId
    {
        // Guessed, after DailyPromote's.
        public const int EXPLORES = 12;
        public const int QuickExploreCount = 13;
    }
}
