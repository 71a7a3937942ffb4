namespace ETModel
{
    /// <summary>
    /// 荣耀征途关卡: one level of the role's glory journey, under its number: the opponent matched to
    /// it (a player's actor or a robot, its team in MatchTeamComponent and its power) and whether it is
    /// taken by sneak attack. The field keys are guessed.
    /// </summary>
    public class GloryJourneyNodeEns : IRoleEntity
    {
        public GloryJourneyNodeEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }

        public long Power
        {
            get { return GetLong("p1", 0); }
            set { SetLong("p1", value); }
        }

        public long ActorId
        {
            get { return GetLong("p2", 0); }
            set { SetLong("p2", value); }
        }

        public bool IsRobot
        {
            get { return GetBoolean("p3", false); }
            set { SetBoolean("p3", value); }
        }

        /// <summary>
        /// The opponent's team in MatchTeamComponent.
        /// </summary>
        public string TeamIndex
        {
            get { return GetString("p4"); }
            set { SetString("p4", value); }
        }

        public bool IsSneak
        {
            get { return GetBoolean("p5", false); }
            set { SetBoolean("p5", value); }
        }

        /// <summary>
        /// The opponent's power.
        /// </summary>
        public long GetPower()
        {
            return this.Power;
        }
    }
}
