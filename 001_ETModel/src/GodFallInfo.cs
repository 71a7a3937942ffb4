namespace ETModel
{
    /// <summary>
    /// 神之陨落: the role's god fall season: the area service and season it joined, its score and
    /// battle counts, the progress of its battle log, and its claimed daily and rank rewards. The field
    /// keys are guessed: nothing else reads them.
    /// </summary>
    public class GodFallInfo : IRoleObject
    {
        private static readonly BitFlagValue32 s_DailyRewardFlags = new BitFlagValue32("0a", 1);
        private static readonly BitFlagValue32 s_RankRewardFlags = new BitFlagValue32("0b", 1);

        public override string DataKey => RedisConst.KEY_USER_GODFALL;

        public int Service
        {
            get => GetInt("p1", 0);
            set => CompareSetInt("p1", value);
        }

        /// <summary>
        /// The start of the season joined.
        /// </summary>
        public int JoinTime
        {
            get => GetInt("p2", 0);
            set => CompareSetInt("p2", value);
        }

        public int JoinState
        {
            get => GetInt("p3", 0);
            set => CompareSetInt("p3", value);
        }

        /// <summary>
        /// The teams were set up (by hand or by QuickTeam).
        /// </summary>
        public bool InitTeam
        {
            get => GetBoolean("p4");
            set => CompareSetBoolean("p4", value);
        }

        public bool FakeJoin
        {
            get => GetBoolean("p5");
            set => CompareSetBoolean("p5", value);
        }

        public bool FirstShowTip
        {
            get => GetBoolean("p6");
            set => CompareSetBoolean("p6", value);
        }

        public int Score
        {
            get => GetInt("p7", 0);
            set => CompareSetInt("p7", value);
        }

        /// <summary>
        /// When the score was set.
        /// </summary>
        public long Time
        {
            get => GetLong("p8", 0);
            set => CompareSetLong("p8", value);
        }

        public int MaxScore
        {
            get => GetInt("p9", 0);
            set => CompareSetInt("p9", value);
        }

        public int BattleCount
        {
            get => GetInt("p10", 0);
            set => CompareSetInt("p10", value);
        }

        public int WinCount
        {
            get => GetInt("p11", 0);
            set => CompareSetInt("p11", value);
        }

        public int LogState
        {
            get => GetInt("p12", 0);
            set => CompareSetInt("p12", value);
        }

        public int NowRound
        {
            get => GetInt("p13", 0);
            set => CompareSetInt("p13", value);
        }

        public int NowTeam
        {
            get => GetInt("p14", 0);
            set => CompareSetInt("p14", value);
        }

        /// <summary>
        /// The battle log by round * 100 + team.
        /// </summary>
        public DData LogData
        {
            get => GetData("p15");
            set => SetData("p15", value);
        }

        public bool IsDailyReward(int id) => s_DailyRewardFlags.Check(this, id);

        public void SetDailyReward(int id) => s_DailyRewardFlags.Set(this, id);

        public bool IsRankReward(int id) => s_RankRewardFlags.Check(this, id);

        public void SetRankReward(int id) => s_RankRewardFlags.Set(this, id);

        /// <summary>
        /// The first rank reward from min to max not claimed yet, or max + 1.
        /// </summary>
        public int FirstUnRankReward(int max, int min) => s_RankRewardFlags.FirstFalse(this, max, min);

        public GodFallInfo(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }
    }
}
