namespace ETHotfix
{
    /// <summary>
    /// Task kinds counted from the role's state when a task is refreshed (Role.RefreshTaskProg).
    /// </summary>
    public static class TimeType
    {
        // Guessed, after TaskType's numbers: the shapes' stars.
        public const int ShapeStarNum = 1241;
    }
}
