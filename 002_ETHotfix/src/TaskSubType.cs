namespace ETHotfix
{
    /// <summary>
    /// The daily tasks by the condition id AddDailyTaskProg counts (the number in the name).
    /// </summary>
    public enum TaskSubType
    {
        DailyTask19 = 19,
    }
}
