namespace ETHotfix
{
    /// <summary>
    /// Lengths of time in seconds (the game clock's unit).
    /// </summary>
    public static class TimeUtils
    {
        public const int HOUR = 3600;
    }
}
