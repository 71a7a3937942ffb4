namespace ETModel
{
    /// <summary>
    /// The state of a region survey task (stored as its number).
    /// </summary>
    public enum RegionSurveyTaskState
    {
        None = 0,
        Ready = 1,
        Running = 2,
        Completed = 3,
        Claimable = 4,
        ClaimedToday = 5,
        Available = 6,
    }
}
