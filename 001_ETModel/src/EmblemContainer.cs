namespace ETModel
{
    /// <summary>
    /// 纹章背包: a role's emblems, each under its IID.
    /// </summary>
    public class EmblemContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_EMBLEM;

        public EmblemContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new EmblemEns(this, index, entityDB, isDirty);
        }

        public EmblemEns Get(long iid)
        {
            return this.Query<EmblemEns>(RadixHelper.UID(iid));
        }
    }
}
