namespace ETHotfix
{
    /// <summary>
    /// Unlock config ids (UnlockHelper.GetConfig) of the daily boss.
    /// </summary>
    public static class BuildType
    {
        // Guessed from the callers, after FuncOpenLimit's.
        public const int DailyBoss = 65;
    }
}
