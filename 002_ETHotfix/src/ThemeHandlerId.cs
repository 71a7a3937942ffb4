namespace ETHotfix
{
    /// <summary>
    /// The theme task conditions AddThemeProg counts that ThemeType does not name: 福利活动 12, 遗迹探险
    /// (guessed: 1000 and the welfare's number, above ThemeType's).
    /// </summary>
    public enum ThemeHandlerId
    {
        Welfare_12_Ruins = 1012,
    }
}
