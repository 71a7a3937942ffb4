namespace ETModel
{
    /// <summary>
    /// 命运竞技场: a role's destiny arena data, under "destinyarenainfo"
    /// (RedisConst.KEY_USER_DESTINYARENAINFO): the season it joined, its team's set-up, the day's
    /// challenges and bought tickets, when its rank last changed. The field keys are guessed.
    /// </summary>
    public class DestinyArenaInfo : IRoleObject
    {
        public override string DataKey => RedisConst.KEY_USER_DESTINYARENAINFO;

        public DestinyArenaInfo(DDomain domain, DData db)
            : base(domain, db, true, true)
        {
        }

        /// <summary>赛季版本</summary>
        public long Version
        {
            get => GetLong("p1", 0);
            set => CompareSetLong("p1", value, 0);
        }

        /// <summary>防守阵容已初始化</summary>
        public bool IsTeamInit
        {
            get => GetBoolean("p2", false);
            set => CompareSetBoolean("p2", value, false);
        }

        /// <summary>今日挑战次数</summary>
        public int DailyChallengeCount
        {
            get => GetInt("p3", 0);
            set => CompareSetInt("p3", value, 0);
        }

        /// <summary>已购买挑战券</summary>
        public int TicketBuyCount
        {
            get => GetInt("p4", 0);
            set => CompareSetInt("p4", value, 0);
        }

        /// <summary>挑战券清理的赛季版本</summary>
        public long ChallengeTicketClearVersion
        {
            get => GetLong("p5", 0);
            set => CompareSetLong("p5", value, 0);
        }

        /// <summary>排名变化时间</summary>
        public int RankChangeTime
        {
            get => GetInt("p6", 0);
            set => CompareSetInt("p6", value, 0);
        }
    }
}
