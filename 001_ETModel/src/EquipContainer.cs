namespace ETModel
{
    /// <summary>
    /// 装备背包: a role's equipment, each under its IID (pieces that stack share one entry under
    /// their class id, with an amount).
    /// </summary>
    public class EquipContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_EQUIP;

        public EquipContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new EquipEns(this, index, entityDB, isDirty);
        }

        public EquipEns Get(long iid)
        {
            return this.Query<EquipEns>(RadixHelper.UID(iid));
        }

        /// <summary>
        /// How many pieces of that class the role holds.
        /// </summary>
        public int GetCount(int classId)
        {
            int count = 0;
            foreach (DEntity entity in this.Values)
            {
                if (entity is EquipEns equip && equip.ClassId == classId)
                {
                    count += equip.Amount;
                }
            }

            return count;
        }
    }
}
