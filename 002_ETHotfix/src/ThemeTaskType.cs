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
    }
}
