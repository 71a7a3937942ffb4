namespace ETHotfix
{
    /// <summary>
    /// Task kinds (Role.AddTaskRecord) explore counts.
    /// </summary>
    public static class TaskClassId
    {
        // Guessed, after TaskType's.
        public const int Record_Advance_Explore = 1222;
    }
}
