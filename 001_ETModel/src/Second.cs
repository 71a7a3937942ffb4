namespace ETModel
{
    /// <summary>
    /// Spans of time in seconds.
    /// </summary>
    public static class Second
    {
        public const int HalfHour = 30 * 60;
        public const int OneHour = 60 * 60;
        public const int ThreeHour = 3 * OneHour;
    }
}
