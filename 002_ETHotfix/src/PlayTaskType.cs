namespace ETHotfix
{
    /// <summary>
    /// Play task numbers: the task group of the daily tasks (PlayTaskConfigCategory.GetTaskIds) and
    /// the task kind of the glory journey (Role.SetTaskMaxRecord).
    /// </summary>
    public enum PlayTaskType
    {
        // Group 0, as GloryJourneyInfoExtension.UpdateDaily resets it.
        DailyTask = 0,
        // Guessed, after TaskTarget's.
        GloryJourney = 1232,
    }
}
