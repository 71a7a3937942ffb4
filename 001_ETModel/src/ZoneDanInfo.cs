namespace ETModel
{
    /// <summary>
    /// 战区段位赛: a role's zone dan data, under "zonedan" (RedisConst.KEY_USER_ZONEDAN): the day's
    /// battles and wins, the week's best rank and horn wins, and what was claimed (worship, the
    /// daily reward, rank rewards by id). The field keys are guessed.
    /// </summary>
    public class ZoneDanInfo : IRoleObject
    {
        public override string DataKey => RedisConst.KEY_USER_ZONEDAN;

        public ZoneDanInfo(DDomain domain, DData db)
            : base(domain, db, true, true)
        {
        }

        /// <summary>今日挑战次数</summary>
        public int BattleCount
        {
            get => GetInt("p1", 0);
            set => CompareSetInt("p1", value, 0);
        }

        /// <summary>今日胜利次数</summary>
        public int WinCount
        {
            get => GetInt("p2", 0);
            set => CompareSetInt("p2", value, 0);
        }

        /// <summary>本周最高名次</summary>
        public int MaxRankId
        {
            get => GetInt("p3", 0);
            set => CompareSetInt("p3", value, 0);
        }

        /// <summary>本周连胜喇叭次数</summary>
        public int HornWinTimes
        {
            get => GetInt("p4", 0);
            set => CompareSetInt("p4", value, 0);
        }

        /// <summary>今日已膜拜</summary>
        public bool IsWorship
        {
            get => GetBoolean("p5");
            set => SetBoolean("p5", value);
        }

        /// <summary>今日奖励已领</summary>
        public bool IsDailyReward
        {
            get => GetBoolean("p6");
            set => SetBoolean("p6", value);
        }

        /// <summary>本周名次奖励已领（按 ZoneDanRankBonusConfig 的 id）</summary>
        public bool IsRankReward(int id)
        {
            return GetBoolean("r" + id);
        }

        public void SetRankReward(int id)
        {
            SetBoolean("r" + id, true);
        }

        /// <summary>今日膜拜</summary>
        public void ClearWorship()
        {
            this.TryRemove("p5");
        }

        /// <summary>今日奖励</summary>
        public void ClearDailyReward()
        {
            this.TryRemove("p6");
        }

        /// <summary>
        /// Drops the claimed rank rewards of ids 1 to count (each kept under "r" and its id).
        /// </summary>
        public void ClearRankReward(int count)
        {
            for (int id = 1; id <= count; ++id)
            {
                this.TryRemove("r" + id);
            }
        }
    }
}
