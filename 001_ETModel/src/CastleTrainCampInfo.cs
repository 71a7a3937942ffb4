namespace ETModel
{
    /// <summary>
    /// 城堡训练营: the role's training camp state: the area service and camp it joined, the
    /// training it runs (start time, seat, addition), its snatch attempts of the day and the
    /// storey and box flags of its two score tracks. The field keys are guessed: nothing else reads them.
    /// </summary>
    public class CastleTrainCampInfo : IRoleObject
    {
        // 64 box flags per track, guessed from the callers (config numbers).
        private const int MaxBoxNo = 63;

        private static readonly BitFlagValue32 s_LowBoxFlags = new BitFlagValue32("0a", 1);
        private static readonly BitFlagValue32 s_HightBoxFlags = new BitFlagValue32("0b", 1);

        public override string DataKey => RedisConst.KEY_USER_CASTLETRAINCAMP;

        /// <summary>
        /// The area service joined this week (0: not joined).
        /// </summary>
        public int Service
        {
            get => GetInt("p1", 0);
            set => CompareSetInt("p1", value);
        }

        public int Camp
        {
            get => GetInt("p2", 0);
            set => CompareSetInt("p2", value);
        }

        public int CampTransferTimes
        {
            get => GetInt("p3", 0);
            set => CompareSetInt("p3", value);
        }

        /// <summary>
        /// When the running training started (0: none).
        /// </summary>
        public long Time
        {
            get => GetLong("p4", 0);
            set => CompareSetLong("p4", value);
        }

        /// <summary>
        /// The seat trained on; above 0 a senior seat.
        /// </summary>
        public int Seat
        {
            get => GetInt("p5", 0);
            set => CompareSetInt("p5", value);
        }

        /// <summary>
        /// Stored with a scale of 100.
        /// </summary>
        public global::Fix64 Addition
        {
            get => GetFix64("p6", 100);
            set => SetFix64("p6", value, 100);
        }

        public bool IsDouble
        {
            get => GetBoolean("p7");
            set => CompareSetBoolean("p7", value);
        }

        public bool IsVip
        {
            get => GetBoolean("p8");
            set => CompareSetBoolean("p8", value);
        }

        public int SnatchTimes
        {
            get => GetInt("p9", 0);
            set => CompareSetInt("p9", value);
        }

        public int ExtraSnatchTimes
        {
            get => GetInt("p10", 0);
            set => CompareSetInt("p10", value);
        }

        /// <summary>
        /// The fantasy card's lossless restart was used on this training.
        /// </summary>
        public bool Lossless
        {
            get => GetBoolean("p11");
            set => CompareSetBoolean("p11", value);
        }

        public int LowScore
        {
            get => GetInt("p12", 0);
            set => CompareSetInt("p12", value);
        }

        public int LowStorey
        {
            get => GetInt("p13", 0);
            set => CompareSetInt("p13", value);
        }

        public int HightScore
        {
            get => GetInt("p14", 0);
            set => CompareSetInt("p14", value);
        }

        public int HightStorey
        {
            get => GetInt("p15", 0);
            set => CompareSetInt("p15", value);
        }

        public bool IsJoin => this.Service > 0;

        public bool InTrain => this.Time > 0;

        public bool IsSenior => this.Seat > 0;

        public bool CheckLowBoxFlag(int no) => s_LowBoxFlags.Check(this, no);

        public void SetLowBoxFlag(int no) => s_LowBoxFlags.Set(this, no);

        public void ClearLowBoxFlag() => s_LowBoxFlags.Clear(this, MaxBoxNo);

        public bool CheckHightBoxFlag(int no) => s_HightBoxFlags.Check(this, no);

        public void SetHightBoxFlag(int no) => s_HightBoxFlags.Set(this, no);

        public void ClearHightBoxFlag() => s_HightBoxFlags.Clear(this, MaxBoxNo);

        public CastleTrainCampInfo(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }
    }
}
