/*
 * Keeps holy items as child entities and lets callers add one, set its level or drop it by unit
 * id.
 */
namespace ETModel
{
    /// <summary>
    /// 圣物: a role's activated holy items, one per unit id (its decimal text), starting at level 0.
    /// </summary>
    public class HolyItemContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_HOLY_ITEM;

        public HolyItemContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return HolyItemEns.Create(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// Returns the held item if there is one, so a second call keeps its level; otherwise it
        /// makes a new empty entity.
        /// </summary>
        public HolyItemEns AddHolyItem(int unitId)
        {
            return this.Query<HolyItemEns>(unitId.ToString()) ?? (HolyItemEns)this.New(unitId.ToString(), new DData());
        }

        /// <summary>
        /// Activates the item first when it is missing, then writes the level.
        /// </summary>
        public void SetHolyItemLevel(int unitId, int level)
        {
            this.AddHolyItem(unitId).Level = level;
        }

        public bool RemoveHolyItem(int unitId)
        {
            return this.Remove(unitId.ToString());
        }
    }
}
