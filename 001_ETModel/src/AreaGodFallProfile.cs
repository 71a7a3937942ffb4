namespace ETModel
{
    /// <summary>
    /// The season of a god fall service: its start (Version), the timer state and the match round.
    /// </summary>
    public class AreaGodFallProfile : AGameplayObject
    {
        public override string DataKey => AreaGodFall.SaveKey.Profile;

        public long Version { get => GetLong("p1"); set => SetLong("p1", value); }
        public int State { get => GetInt("p2"); set => SetInt("p2", value); }
        public int MatchRound { get => GetInt("p3"); set => SetInt("p3", value); }

        public AreaGodFallProfile(DDomain domain, DData db) : base(domain, db)
        {
        }
    }
}
