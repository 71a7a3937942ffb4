namespace ETModel
{
    /// <summary>
    /// A timed web admin job of one account: first run at Begin (unix seconds; 0 is at once), then
    /// every Interval seconds, Limit runs in all. Times counts the runs so far, NextTime is when the
    /// next one is due.
    /// </summary>
    public abstract class AdminTask
    {
        public long Id;
        public string Account;
        public int Begin;
        public int Interval;
        public int Limit;
        public int Times;
        public long NextTime;

        public static T Create<T>(string account, int begin, int interval, int limit) where T : AdminTask, new()
        {
            return new T { Id = IdGenerater.GenerateId(), Account = account, Begin = begin, Interval = interval, Limit = limit, NextTime = begin > 0 ? begin : DateMgr.Game.Now };
        }
    }

    /// <summary>
    /// A horn (scrolling notice) sent to the dists listed.
    /// </summary>
    public class AdminHornTask : AdminTask
    {
        public int[] Targets;
        public string Content;
    }

    /// <summary>
    /// A mail (Content: its JSON) sent to the roles listed.
    /// </summary>
    public class AdminRoleMailTask : AdminTask
    {
        public string[] Targets;
        public string Content;
        public bool HasAttach;
    }

    /// <summary>
    /// A mail (Content: its JSON) sent to every role of the dists listed.
    /// </summary>
    public class AdminDistMailTask : AdminTask
    {
        public int[] Targets;
        public string Content;
        public bool HasAttach;
    }
}
