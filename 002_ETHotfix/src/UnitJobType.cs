namespace ETHotfix
{
    /// <summary>
    /// The job a job node starts with (its popup lists UnitJob's values).
    /// </summary>
    public enum UnitJobType
    {
        // Guessed: the summoner (the job that generates units), UnitJob's first.
        Genetor = UnitJob.Summoner,
    }
}
