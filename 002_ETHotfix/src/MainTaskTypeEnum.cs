namespace ETHotfix
{
    /// <summary>
    /// Main task kinds whose progress is a highest value (Role.SetTaskMaxRecord).
    /// </summary>
    public enum MainTaskTypeEnum
    {
        // Guessed, after TaskType's numbers: the castle peak region reached.
        CastlePeakRegion = 1242,
    }
}
