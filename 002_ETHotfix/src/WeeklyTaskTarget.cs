namespace ETHotfix
{
    /// <summary>
    /// Weekly task kinds (Role.AddWeeklyTaskProg) the daily boss counts.
    /// </summary>
    public static class WeeklyTaskTarget
    {
        // Guessed from the caller.
        public const int DailyBoss = 1;
    }
}
