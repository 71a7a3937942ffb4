namespace ETHotfix
{
    /// <summary>
    /// Kinds of theme task progress (Role.AddThemeProg).
    /// </summary>
    public static class ThemeTaskType
    {
        // Guessed from the callers.
        public const int CostItem = 1;
        public const int DICEMAPROLL = 2;
        // 竞技场: a battle fought (LadderA, LadderB) and won (LadderC); guessed (numbers no caller uses).
        public const int LadderA = 201;
        public const int LadderB = 202;
        public const int LadderC = 203;
    }
}
