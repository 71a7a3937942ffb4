namespace ETModel
{
    /// <summary>
    /// 铁域争锋杯赛: the role's part in the destiny arena's cup, under "destinyarenacup"
    /// (RedisConst.KEY_USER_DESTINYARENACUP): the cup version it was synced to, whether it may
    /// join, its vote coins and its votes by round. Kept as LegionCupRoleInfo keeps the legion
    /// cup's (the keys are guessed).
    /// </summary>
    public class DestinyArenaCupInfo : IRoleObject
    {
        public override string DataKey => RedisConst.KEY_USER_DESTINYARENACUP;

        public DestinyArenaCupInfo(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        public long Version
        {
            get { return GetLong("ver", 0); }
            set { SetLong("ver", value); }
        }

        public int VoteCoin
        {
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

        public bool CanJoin
        {
            get { return GetInt("p3", 0) > 0; }
            set { SetInt("p3", value ? 1 : 0); }
        }

        /// <summary>
        /// The votes by round: KEY(round) -> the voted targets.
        /// </summary>
        public DData VoteData
        {
            get { return GetData("p4"); }
            set { SetData("p4", value); }
        }

        public int[] GetVote(int round)
        {
            return VoteData?.QueryIntArray(KEY(round));
        }

        public void SetVote(int round, int[] targets)
        {
            DData data = VoteData ?? new DData();
            data.Set(KEY(round), targets);
            VoteData = data;
        }
    }
}
