namespace ETHotfix
{
    /// <summary>
    /// Task kinds (Role.AddTaskRecord) explore counts.
    /// </summary>
    public static class TaskClassId
    {
        // Guessed, after TaskType's (1222 and on are taken by other plays).
        public const int Record_Advance_Explore = 1230;
    }
}
