namespace ETHotfix
{
    /// <summary>
    /// Theme task ids the plays count through Role.AddThemeProg.
    /// </summary>
    public static class ThemeConsts
    {
        // Guessed (no theme task id of the first commit shows it).
        public const int LimitTime = 101;
    }
}
