namespace ETModel
{
    /// <summary>
    /// A team kept for matching: the team's data, its power and whether a robot plays it.
    /// </summary>
    public class MatchTeamEntity : AGameplayEntity
    {
        public DData Team { get => GetData("p1"); set => SetData("p1", value); }
        public long Power { get => GetLong("p2"); set => SetLong("p2", value); }
        public bool IsRobot { get => GetBoolean("p3"); set => SetBoolean("p3", value); }
        // The player whose team it is (the key is guessed).
        public long ActorId { get => GetLong("p4"); set => SetLong("p4", value); }

        public MatchTeamEntity(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }
    }
}
