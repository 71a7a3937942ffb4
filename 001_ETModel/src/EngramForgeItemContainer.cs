/*
 * Keeps a role's engram forge items as child entities under
 * RedisConst.KEY_UESER_ENGRAMFORGE_ITEMS, and each stored entry is turned into an
 * EngramForgeItemEns by the child factory.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// A role's engram forge items, each under its IID.
    /// </summary>
    public class EngramForgeItemContainer : IRoleContainer
    {
        public new IEnumerable<EngramForgeItemEns> Values => base.Values.Cast<EngramForgeItemEns>();

        public override string DataKey => RedisConst.KEY_UESER_ENGRAMFORGE_ITEMS;

        public EngramForgeItemContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return EngramForgeItemEns.Create(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// Converts the numeric IID to its string index with RadixHelper.UID before querying, so it
        /// finds items stored under that encoded form.
        /// </summary>
        public EngramForgeItemEns Get(long iid)
        {
            return this.Query<EngramForgeItemEns>(RadixHelper.UID(iid));
        }
    }
}
