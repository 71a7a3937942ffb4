namespace ETHotfix
{
    /// <summary>
    /// Kinds of theme task progress (Role.AddThemeProg) explore counts.
    /// </summary>
    public static class ThemeClassId
    {
        // Guessed, after ThemeTaskType's.
        public const int New_EndingBonus = 3;
        public const int Record_Ex_Explore_Advance = 4;
    }
}
