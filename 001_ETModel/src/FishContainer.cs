namespace ETModel
{
    /// <summary>
    /// 鱼: the kinds of fish a role has caught, by fish id.
    /// </summary>
    public class FishContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_FISHS;

        public FishContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return FishEns.Create(this, index, entityDB, isDirty);
        }

        public FishEns Get(int fishId)
        {
            return this.Query<FishEns>(fishId.ToString());
        }
    }
}
