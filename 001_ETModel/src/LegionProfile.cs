namespace ETModel
{
    /// <summary>
    /// A legion's profile, set on creation from the fields "ct", "leader", "name", "dist" and
    /// "icon", and changed by its officers (notice, slogan, join settings).
    /// </summary>
    public class LegionProfile : ILegionObject
    {
        public override string DataKey => "p";	// guessed

        public LegionProfile(DDomain domain, DData db) : base(domain, db)
        {
        }

        public string Name => GetString("name");

        public string Leader => GetString("leader");

        /// <summary>
        /// When the legion was created (its "ct", as the legion system sets it at creation).
        /// </summary>
        public long CreateTime => GetLong("ct");

        public int Icon
        {
            get => GetInt("icon");
            set => SetInt("icon", value);
        }

        // The keys below are guessed.
        public string Notice
        {
            get => GetString("notice");
            set => SetString("notice", value);
        }

        public string Slogan
        {
            get => GetString("slogan");
            set => SetString("slogan", value);
        }

        public long SloganTime
        {
            get => GetLong("slogantime");
            set => SetLong("slogantime", value);
        }

        /// <summary>
        /// Whether joining waits for an officer's agreement.
        /// </summary>
        public bool NeedAuth
        {
            get => GetBoolean("auth");
            set => SetBoolean("auth", value);
        }

        /// <summary>
        /// The power an applicant needs.
        /// </summary>
        public int AuthPower
        {
            get => GetInt("power");
            set => SetInt("power", value);
        }

        /// <summary>
        /// Until this time the slogan may not be changed.
        /// </summary>
        public long BanTime
        {
            get => GetLong("bantime");
            set => SetLong("bantime", value);
        }

        /// <summary>
        /// The legion's level (1 for a new one) and the experience toward the next; the keys are
        /// the legion figure's ("level", read by the zone's legion boards) and guessed ("exp").
        /// </summary>
        public int Level
        {
            get => GetInt("level", 1);
            set => SetInt("level", value);
        }

        public long Exp
        {
            get => GetLong("exp");
            set => SetLong("exp", value);
        }

        /// <summary>
        /// 昨日活跃: the legion's activity of the day before, which the wild roar and the legion war
        /// admit by (the key is guessed).
        /// </summary>
        public int YesterdayActive
        {
            get => GetInt("ya");
            set => SetInt("ya", value);
        }

        // The keys below are guessed.
        public long RenameTime
        {
            get => GetLong("rt");
            set => SetLong("rt", value);
        }

        /// <summary>
        /// The activity of today, of the day before yesterday and of all days.
        /// </summary>
        public int TodayActive
        {
            get => GetInt("ta");
            set => SetInt("ta", value);
        }

        public int BeforeYesterdayActive
        {
            get => GetInt("ba");
            set => SetInt("ba", value);
        }

        public long TotalActive
        {
            get => GetLong("tac");
            set => SetLong("tac", value);
        }

        /// <summary>
        /// The profile's fields, read only.
        /// </summary>
        public DData GetDData()
        {
            return GetReadOnlyData();
        }
    }
}
