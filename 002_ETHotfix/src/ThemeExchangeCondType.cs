namespace ETHotfix
{
    /// <summary>
    /// The theme exchange conditions (Role.AddThemeProg) the lode receipts report.
    /// </summary>
    public static class ThemeExchangeCondType
    {
        // Guessed beside TaskConditionType's.
        public const int LODB_COLLECT_COUNT = 303;
    }
}
