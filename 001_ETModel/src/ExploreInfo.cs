using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 探索: the role's idle explore (the time settled up to and the seconds gathered since the last
    /// bonus, the rewards waiting to be taken and each explore group's carried progress) and the
    /// quick explores of the day, cached at the daily refresh (ExploreInfoExtension.PreUpdateDaily).
    /// The field keys other than "bt" are guessed.
    /// </summary>
    public class ExploreInfo : IRoleObject
    {
        /// <summary>
        /// The rewards waiting to be taken; saved as their export in Items.
        /// </summary>
        public readonly RewardInfos Rewards = new RewardInfos();

        public override string DataKey => RedisConst.KEY_USER_EXPLORE;

        public ExploreInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        protected override void OnCreated()
        {
            this.LoadRewards();
        }

        protected override void OnRefresh(DData data, bool incremental)
        {
            this.LoadRewards();
        }

        private void LoadRewards()
        {
            this.Rewards.Clear();
            List<DData> list = this.Items?.QueryDataList("list");
            if (list == null)
            {
                return;
            }

            foreach (DData item in list)
            {
                this.Rewards.Add(item.QueryInt("id"), item.QueryLong("num"), item.QueryInt("magic"));
            }
        }

        /// <summary>
        /// The time settled up to (seconds; "bt" as RoleSystem.CreateExploreDBase sets it).
        /// </summary>
        public long BalanceTime
        {
            get { return GetLong("bt", 0); }
            set { SetLong("bt", value); }
        }

        /// <summary>
        /// The seconds gathered since the last bonus.
        /// </summary>
        public int BalanceValue
        {
            get { return GetInt("bv", 0); }
            set { SetInt("bv", value); }
        }

        /// <summary>
        /// The export of Rewards (ExploreInfoExtension.SyncItems).
        /// </summary>
        public DData Items
        {
            get { return GetData("items"); }
            set { SetData("items", value); }
        }

        /// <summary>
        /// An explore group's carried progress (seconds of an unfinished interval).
        /// </summary>
        public int GetProgress(int group)
        {
            return GetData("pg")?.QueryInt(KEY(group)) ?? 0;
        }

        public void SetProgress(int group, int value)
        {
            DData data = GetData("pg") ?? new DData();
            data[KEY(group)] = value;
            SetData("pg", data);
        }

        public int LastQuickTimes
        {
            get { return GetInt("lq", 0); }
            set { SetInt("lq", value); }
        }

        public int LastMaxQuickTimes
        {
            get { return GetInt("lmq", 0); }
            set { SetInt("lmq", value); }
        }

        public int LastQuickFreeTimes
        {
            get { return GetInt("lqf", 0); }
            set { SetInt("lqf", value); }
        }

        public int LastMaxQuickFreeTimes
        {
            get { return GetInt("lmqf", 0); }
            set { SetInt("lmqf", value); }
        }

        /// <summary>
        /// The chapter and level the day's quick explores pay for, as chapter * 10000 + level.
        /// </summary>
        public int LastQuickChapter
        {
            get { return GetInt("lqc", 0); }
            set { SetInt("lqc", value); }
        }
    }
}
