namespace ETModel
{
    /// <summary>
    /// The role's hero comments (HeroCommentEns), each under its hero's unit id.
    /// </summary>
    public class HeroCommentContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_HEROCOMMENT;

        public HeroCommentContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new HeroCommentEns(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// The role's entry of the hero; with create, a new one when it has none (else null).
        /// </summary>
        public HeroCommentEns GetHeroComment(int unitId, bool create = false)
        {
            HeroCommentEns ens = this.Query<HeroCommentEns>(unitId.ToString());
            if (ens == null && create)
            {
                ens = (HeroCommentEns)this.New(unitId.ToString(), new DData());
            }
            return ens;
        }
    }
}
