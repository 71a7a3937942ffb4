namespace ETHotfix
{
    /// <summary>
    /// Kinds of theme task progress (Role.AddThemeProg) the daily boss counts.
    /// </summary>
    public static class ThemeTarget
    {
        // Guessed, after ThemeClassId's.
        public const int DailyBossBattle = 5;
    }
}
