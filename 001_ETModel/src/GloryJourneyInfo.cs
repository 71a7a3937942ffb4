namespace ETModel
{
    /// <summary>
    /// 荣耀征途: the role's glory journey (difficulty, position, columns reached, challenges and their buys, sneaks, the power it is matched by).
    /// </summary>
    public class GloryJourneyInfo : IRoleObject
    {
        /// <summary>
        /// The treasures taken, by number (a flag each). The encode keys and lengths here are guessed.
        /// </summary>
        public static readonly FragmentValue TreasureValue = new FragmentValue("0a", 1);

        /// <summary>
        /// Each task's level, by task id.
        /// </summary>
        public static readonly FragmentValue TaskValue = new FragmentValue("0b", 8);

        /// <summary>
        /// The journey's counters, by key.
        /// </summary>
        public static readonly FragmentValue RecordValue = new FragmentValue("0c", 16);

        /// <summary>
        /// The levels passed at the difficulty, by number (a flag each).
        /// </summary>
        public static readonly FragmentValue FinishValue = new FragmentValue("0d", 1);

        public override string DataKey
        {
            get { return "gloryjourney"; }
        }

        public GloryJourneyInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        public int Diff
        {
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

        public int Pos
        {
            get { return GetInt("p2", 0); }
            set { SetInt("p2", value); }
        }

        public int MaxCol
        {
            get { return GetInt("p3", 0); }
            set { SetInt("p3", value); }
        }

        public int ChallengeTimes
        {
            get { return GetInt("p4", 0); }
            set { SetInt("p4", value); }
        }

        public int ChallengeBuyTimes
        {
            get { return GetInt("p5", 0); }
            set { SetInt("p5", value); }
        }

        public int ChallengePos
        {
            get { return GetInt("p6", 0); }
            set { SetInt("p6", value); }
        }

        public DData ChallengeData
        {
            get { return GetData("p7"); }
            set { SetData("p7", value); }
        }

        public int ResetTimes
        {
            get { return GetInt("p8", 0); }
            set { SetInt("p8", value); }
        }

        public int SneakTimes
        {
            get { return GetInt("p9", 0); }
            set { SetInt("p9", value); }
        }

        public int SneakDayTimes
        {
            get { return GetInt("p10", 0); }
            set { SetInt("p10", value); }
        }

        public long Power
        {
            get { return GetLong("p11", 0); }
            set { SetLong("p11", value); }
        }

        public long MaxPower
        {
            get { return GetLong("p12", 0); }
            set { SetLong("p12", value); }
        }

        public long RandomId
        {
            get { return GetLong("p13", 0); }
            set { SetLong("p13", value); }
        }

        public string PowerTeamIndex
        {
            get { return GetString("p14"); }
            set { SetString("p14", value); }
        }

        public bool PassMax
        {
            get { return GetBoolean("p15", false); }
            set { SetBoolean("p15", value); }
        }
    }
}
