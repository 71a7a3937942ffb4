namespace ETHotfix
{
    /// <summary>
    /// Daily record types (Role.AddDailyRecord) by what they count: the theme draws of the day.
    /// The number is guessed, after RecordType's.
    /// </summary>
    public static class Daily
    {
        public const int DrawCount = 1854;
    }
}
