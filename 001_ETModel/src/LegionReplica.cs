namespace ETModel
{
    /// <summary>
    /// A copy of a legion of another server (of the same zone), built from the data that server
    /// exports and refreshed by what it sends after changes.
    /// </summary>
    public class LegionReplica : Legion
    {
        public override bool IsMaster => false;

        public LegionReplica(string guid, DData data) : base(guid, data, false)
        {
        }
    }
}
