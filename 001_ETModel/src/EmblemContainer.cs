using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 纹章背包: a role's emblems, each under its IID.
    /// </summary>
    public class EmblemContainer : IRoleContainer
    {
        public new IEnumerable<EmblemEns> Values => base.Values.Cast<EmblemEns>();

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

        /// <summary>
        /// By its index (the IID in base 36, as a GM types it).
        /// </summary>
        public new EmblemEns Get(string uid)
        {
            return this.Query<EmblemEns>(uid);
        }
    }
}
