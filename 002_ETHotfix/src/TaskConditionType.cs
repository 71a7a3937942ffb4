namespace ETHotfix
{
    /// <summary>
    /// The kinds of theme task progress (ThemeComponent.AddTaskProg) and surprise bonus conditions the lode
    /// receipts report.
    /// </summary>
    public static class TaskConditionType
    {
        // Guessed, apart from the numbers ThemeTaskType and the callers' plain numbers use.
        public const int BUY = 301;
        public const int LODB_COLLECT_COUNT = 302;
    }
}
