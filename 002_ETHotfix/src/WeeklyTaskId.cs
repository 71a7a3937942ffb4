namespace ETHotfix
{
    /// <summary>
    /// The weekly tasks by the condition id AddWeeklyTaskProg counts (the number in the name, as CMD_DRAW_NORMAL's 2001).
    /// </summary>
    public enum WeeklyTaskId
    {
        WeeklyTaskId2008 = 2008,
    }
}
