namespace ETModel
{
    /// <summary>
    /// 天命竞技场杯赛: the dist's side of the zone's destiny arena cup: the cup's timer, the cup
    /// version and this dist's sign-up numbers as the zone last sent them, and the cached vote list
    /// with the time it was fetched.
    /// </summary>
    public class DestinyArenaCupMatchComponent : SingleComponent<DestinyArenaCupMatchComponent>
    {
        public ChainTimer Timer;

        public long Version;

        public int Number;

        public int LastNumber;

        public DData[] VoteList;

        public long VoteCookie;

        protected override void OnDisposed()
        {
            this.Timer?.Dispose();
            this.Timer = null;
            this.VoteList = null;
            base.OnDisposed();
        }
    }
}
