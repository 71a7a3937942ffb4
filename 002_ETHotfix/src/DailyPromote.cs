namespace ETHotfix
{
    /// <summary>
    /// Daily task kinds (Role.AddDailyTaskProg) the equipment counts.
    /// </summary>
    public static class DailyPromote
    {
        // Guessed.
        public const int EquipLvlUpCount = 11;
    }
}
