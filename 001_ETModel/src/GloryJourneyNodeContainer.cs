namespace ETModel
{
    /// <summary>
    /// The levels of a role's glory journey that have an opponent, each under its number's UID.
    /// </summary>
    public class GloryJourneyNodeContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_GLORYJOURNEY_NODE;

        public GloryJourneyNodeContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new GloryJourneyNodeEns(this, index, entityDB, isDirty);
        }

        public GloryJourneyNodeEns GetNode(int no)
        {
            return this.Query<GloryJourneyNodeEns>(no.UID());
        }
    }
}
