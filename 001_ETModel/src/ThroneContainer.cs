namespace ETModel
{
    /// <summary>
    /// 王座: a role's thrones, one per class id (its decimal text). A throne worn by units lists
    /// them (Units); a throne that injects into another names that one's class id (Inject).
    /// </summary>
    public class ThroneContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_THRONE;

        public ThroneContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return ThroneEns.Create(this, index, entityDB, isDirty);
        }

        public bool Contains(int classId)
        {
            return this.Contains(classId.ToString());
        }

        public ThroneEns Get(int classId)
        {
            return this.Query<ThroneEns>(classId.ToString());
        }

        /// <summary>
        /// The throne the unit wears, or null.
        /// </summary>
        public ThroneEns GetUnitThrone(long unitIID)
        {
            foreach (DEntity entity in this.Values)
            {
                if (entity is ThroneEns throne && throne.Units != null && throne.Units.Contains(unitIID))
                {
                    return throne;
                }
            }

            return null;
        }

        /// <summary>
        /// The throne that injects into the throne of that class id, or null.
        /// </summary>
        public ThroneEns GetInjectThrone(int classId)
        {
            foreach (DEntity entity in this.Values)
            {
                if (entity is ThroneEns throne && throne.Inject == classId)
                {
                    return throne;
                }
            }

            return null;
        }
    }
}
