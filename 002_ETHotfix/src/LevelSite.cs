namespace ETHotfix
{
    /// <summary>
    /// Rows of a level's map as MapComponent.GetLoadY takes them: Ground is the lowest row (a guess;
    /// the code names the top rows 9 on land and 7 in the air).
    /// </summary>
    public static class LevelSite
    {
        public const int Ground = 0;
    }
}
