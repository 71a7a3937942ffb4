namespace ETHotfix
{
    /// <summary>
    /// Theme task kinds (Role.AddThemeProg) the equipment counts.
    /// </summary>
    public static class ThemePromote
    {
        // Guessed.
        public const int StrengthEquip = 6;
    }
}
