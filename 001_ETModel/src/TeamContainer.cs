namespace ETModel
{
    /// <summary>
    /// 阵容: a role's teams, each under its team number (TeamEns.No). Once Bind runs
    /// (TeamContainerExtension.Awake) every team that comes in or goes out goes through BindProxy
    /// (bound by RoleComponent.Load), which keeps the teams' in-memory lookups.
    /// </summary>
    public class TeamContainer : ABindContainer<TeamContainer, TeamEns>
    {
        public override string DataKey => RedisConst.KEY_USER_TEAM;

        public TeamContainer(DDomain domain, DData db) : base(domain, db)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new TeamEns(this, index, entityDB, isDirty);
        }

        public TeamEns Get(int no)
        {
            return this.Query<TeamEns>(no.ToString());
        }

        /// <summary>
        /// The team of that number, made (empty) when the role has none.
        /// </summary>
        public TeamEns Create(int no)
        {
            return this.Get(no) ?? (TeamEns)this.New(no.ToString(), null);
        }

        public bool Drop(int no)
        {
            return this.Remove(no.ToString());
        }
    }
}
