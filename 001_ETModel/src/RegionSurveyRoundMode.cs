namespace ETModel
{
    /// <summary>
    /// How a region survey reward amount is rounded; None (0) is a config that did not say.
    /// </summary>
    public enum RegionSurveyRoundMode
    {
        None = 0,
        Floor = 1,
        Ceiling = 2,
        NearestAwayFromZero = 3,
    }
}
