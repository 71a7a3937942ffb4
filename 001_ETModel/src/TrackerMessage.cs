namespace ETModel
{
    /// <summary>
    /// The kinds of message the MessageTrackerComponent keeps to resend when a server was not
    /// reached.
    /// </summary>
    public enum TrackerMessage
    {
        PushRole = 1,
        SendMail = 2,
    }
}
