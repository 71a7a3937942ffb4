namespace ETHotfix
{
    /// <summary>
    /// Task kinds (Role.AddTaskRecord) the daily boss counts.
    /// </summary>
    public static class TaskTarget
    {
        // Guessed, after TaskClassId's.
        public const int DailyBossBattle = 1231;
    }
}
