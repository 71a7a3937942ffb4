namespace ETModel
{
    /// <summary>
    /// 矿脉: a role's lodes (LodeEns), each under its id.
    /// </summary>
    public class LodeContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_LODE;

        public LodeContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return LodeEns.Create(this, index, entityDB, isDirty);
        }

        public LodeEns Get(int id)
        {
            return this.Query<LodeEns>(id.ToString());
        }

        /// <summary>
        /// The lode the hero is stationed in, or null.
        /// </summary>
        public LodeEns GetHeroInLodeEns(long heroIid)
        {
            foreach (DEntity entity in this.Values)
            {
                LodeEns lode = (LodeEns)entity;
                long[] heroes = lode.EntryHero;
                if (heroes != null && System.Array.IndexOf(heroes, heroIid) >= 0)
                {
                    return lode;
                }
            }

            return null;
        }
    }
}
