namespace ETHotfix
{
    /// <summary>
    /// The action types of the boss logs (DA.LogThemeBoss): a challenge logs its own damage (500), a sweep
    /// the stored best damage (501), as DA.DoLogBoss reads them.
    /// </summary>
    public static class LogEvent
    {
        public const int ThemeBossChallenge = 500;
        public const int ThemeBossSweep = 501;
    }
}
