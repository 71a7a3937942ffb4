namespace ETHotfix
{
    /// <summary>
    /// Record types of the once-only firsts (Player.SetRecord(type, subType, flag)).
    /// </summary>
    public static class DailyFirstType
    {
        // Guessed, after RecordType's: the stories seen (by story id).
        public const int Story = 1880;
    }
}
