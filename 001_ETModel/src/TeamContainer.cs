using System;

namespace ETModel
{
    /// <summary>
    /// 阵容: a role's teams, each under its team number (TeamEns.No). Once Bind runs
    /// (TeamContainerExtension.Awake) every team that comes in or goes out goes through BindProxy
    /// (bound by RoleComponent.Load), which keeps the teams' in-memory lookups.
    /// </summary>
    public class TeamContainer : IRoleContainer
    {
        public static Action<TeamContainer, TeamEns, bool> BindProxy;

        public override string DataKey => RedisConst.KEY_USER_TEAM;

        private bool m_Bound;

        public TeamContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new TeamEns(this, index, entityDB, isDirty);
        }

        protected override void OnAddEntity(DEntity entity, bool isRemove)
        {
            if (this.m_Bound)
            {
                BindProxy?.Invoke(this, (TeamEns)entity, !isRemove);
            }
        }

        /// <summary>
        /// Builds the lookups of the teams held now.
        /// </summary>
        public void Bind()
        {
            this.m_Bound = true;
            foreach (DEntity entity in this.Values)
            {
                BindProxy?.Invoke(this, (TeamEns)entity, true);
            }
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
