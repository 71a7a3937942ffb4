namespace ETHotfix
{
    /// <summary>
    /// Task kinds (Role.AddTaskRecord) the relic draw counts.
    /// </summary>
    public static class TaskRecordType
    {
        // Guessed, after TaskTarget's, PlayTaskType's and the train camp's.
        public const int DoRelicDraw = 1250;
    }
}
