/*
 * Keeps a role's shapes as child entities keyed by the class id as a decimal string, and hands
 * them back typed as ShapeEns.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 形态: a role's unlocked shapes (ShapeEns), each under its class id.
    /// </summary>
    public class ShapeContainer : IRoleContainer
    {
        /// <summary>
        /// Cast is lazy and throws only when enumerated, if a value turns out not to be a ShapeEns.
        /// </summary>
        public new IEnumerable<ShapeEns> Values => base.Values.Cast<ShapeEns>();

        public override string DataKey => RedisConst.KEY_USER_SHAPES;

        public ShapeContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        /// <summary>
        /// Children made here are ShapeEns, which the Cast in Values and Get's typed Query rely on.
        /// </summary>
        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return ShapeEns.Create(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// Class 12 is looked up under the key "12".
        /// </summary>
        public ShapeEns Get(int classId)
        {
            return this.Query<ShapeEns>(classId.ToString());
        }
    }
}
