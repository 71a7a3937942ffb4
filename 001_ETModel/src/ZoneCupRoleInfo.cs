namespace ETModel
{
    /// <summary>
    /// The role's part in the zone's cup (积分赛): its vote coins and whether it may join the
    /// cup now. Kept as LegionCupRoleInfo keeps the legion cup's (the keys follow it, guessed).
    /// </summary>
    public class ZoneCupRoleInfo : IRoleObject
    {
        public override string DataKey => RedisConst.KEY_USER_ZONECUP;

        public ZoneCupRoleInfo(DDomain domain, DData db) : base(domain, db, true, true)
        {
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
    }
}
