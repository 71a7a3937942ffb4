namespace ETModel
{
    /// <summary>
    /// A role's relics, one per relic class (under the class id).
    /// </summary>
    public class RelicContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_RELIC;

        public RelicContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return RelicEns.Create(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// The relic of the class (its index is the class id as text).
        /// </summary>
        public T Query<T>(int classId) where T : DEntity
        {
            return this.Query<T>(classId.ToString());
        }

        public bool Contains(int classId)
        {
            return this.Contains(classId.ToString());
        }
    }
}
