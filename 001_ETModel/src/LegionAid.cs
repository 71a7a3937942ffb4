namespace ETModel
{
    /// <summary>
    /// 军团互助: a member's call for help, under its guid; the other members add to its progress
    /// and the member takes the reward as the progress grows. The field keys are guessed.
    /// </summary>
    public class LegionAid : ILegionEntity
    {
        // The aid types (LegionAidConfig.Type) and the actions DA.LogLegionAid logs; the numbers are guessed.
        public const int UnlockAid = 1;
        public const int WarAid = 2;

        public const int OpenLog = 1;
        public const int TryLog = 2;
        public const int CollectLog = 3;

        public LegionAid(DContainer container, string index, DData db, bool isDirty)
            : base(container, index, db, isDirty)
        {
        }

        public string Guid => m_Index;

        /// <summary>
        /// The LegionAidConfig row.
        /// </summary>
        public int AidID
        {
            get { return GetInt("p1"); }
            set { SetInt("p1", value); }
        }

        public int AidType
        {
            get { return GetInt("p2"); }
            set { SetInt("p2", value); }
        }

        /// <summary>
        /// The member who asks for help, and the name shown for it.
        /// </summary>
        public string PlayerGuid
        {
            get { return GetString("p3"); }
            set { SetString("p3", value); }
        }

        public string Name
        {
            get { return GetString("p4"); }
            set { SetString("p4", value); }
        }

        public long CreateTime
        {
            get { return GetLong("p5"); }
            set { SetLong("p5", value); }
        }

        /// <summary>
        /// The help given in all, and today (reset each day).
        /// </summary>
        public int AidProgress
        {
            get { return GetInt("p6"); }
            set { SetInt("p6", value); }
        }

        public int TodayProgress
        {
            get { return GetInt("p7"); }
            set { SetInt("p7", value); }
        }

        /// <summary>
        /// The progress already turned into reward.
        /// </summary>
        public int RewardProgress
        {
            get { return GetInt("p8"); }
            set { SetInt("p8", value); }
        }
    }
}
