namespace ETHotfix
{
    /// <summary>
    /// Kinds of weekly task progress (Role.AddWeeklyTaskProg).
    /// </summary>
    public enum WeeklyTaskProcessType2
    {
        // Guessed from the callers.
        RaceTower = 1,
    }
}
