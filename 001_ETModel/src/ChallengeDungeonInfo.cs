namespace ETModel
{
    /// <summary>
    /// 挑战副本: the role's challenge dungeon (the chapter and level it is at, starting at 1, today's challenges, single or multi play).
    /// </summary>
    public class ChallengeDungeonInfo : IRoleObject
    {
        /// <summary>
        /// The first-pass rewards taken, one flag per reward.
        /// </summary>
        public static readonly FragmentValue RewardValue = new FragmentValue("0a", 1);

        public override string DataKey
        {
            get { return RedisConst.KEY_USER_CHALLENGEDUNGEON; }
        }

        public ChallengeDungeonInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        public int Chapter
        {
            get { return GetInt("p1", 1); }
            set { SetInt("p1", value); }
        }

        public int Level
        {
            get { return GetInt("p2", 1); }
            set { SetInt("p2", value); }
        }

        public int ChallengeTimes
        {
            get { return GetInt("p3", 0); }
            set { SetInt("p3", value); }
        }

        public bool IsMulti
        {
            get { return GetBoolean("p4", false); }
            set { SetBoolean("p4", value); }
        }
    }
}
