namespace ETModel
{
    /// <summary>
    /// The unit of a config's duration, interval or step. Minute, Hour and Day are lengths of time;
    /// Daily, Weekly and Monthly follow the calendar (a day, a week, a month of the zone).
    /// </summary>
    public enum TimeUnitType
    {
        Minute,
        Hour,
        Day,
        Daily,
        Weekly,
        Monthly,
    }
}
