namespace ETHotfix
{
    /// <summary>
    /// The event a trial battle was started for (the team's "eventType"); no value is named in
    /// the code.
    /// </summary>
    public enum TrialEventType
    {
    }
}
