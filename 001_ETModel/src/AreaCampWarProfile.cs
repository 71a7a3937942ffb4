namespace ETModel
{
    /// <summary>
    /// The season of a camp war service: its start (Version), timer state and end, when tokens,
    /// income and the daily auto guard were last handled, and the last news and order ids.
    /// </summary>
    public class AreaCampWarProfile : AGameplayObject
    {
        public override string DataKey => AreaCampWar.SaveKey.Profile;

        public long Version { get => GetLong("p1"); set => SetLong("p1", value); }
        public int State { get => GetInt("p2"); set => SetInt("p2", value); }
        public long EndTime { get => GetLong("p3"); set => SetLong("p3", value); }
        public long LastAttackTokenRecoverTime { get => GetLong("p4"); set => SetLong("p4", value); }
        public long LastMoveTokenRecoverTime { get => GetLong("p5"); set => SetLong("p5", value); }
        public long LastIncomeSettleTime { get => GetLong("p6"); set => SetLong("p6", value); }
        public long LastDailyAutoGuardTime { get => GetLong("p7"); set => SetLong("p7", value); }
        public int LastFactionNewsId { get => GetInt("p8"); set => SetInt("p8", value); }
        public int LastFactionOrderId { get => GetInt("p9"); set => SetInt("p9", value); }

        public AreaCampWarProfile(DDomain domain, DData db) : base(domain, db)
        {
        }
    }
}
