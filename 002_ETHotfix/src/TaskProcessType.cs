namespace ETHotfix
{
    /// <summary>
    /// Kinds of task progress (Role.AddTaskRecord) by name.
    /// </summary>
    public enum TaskProcessType
    {
        // Guessed from the callers.
        PartUpLevel = 1200,
    }
}
