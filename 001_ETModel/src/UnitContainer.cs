using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 角色的偶（键为IID）: the role's units, indexed by unit id (ID2List) and quality (Quality2List)
    /// once Bind runs (UnitContainerExtension.Awake, after the role is built); from then on every unit
    /// that comes in or goes out goes through BindProxy (bound by RoleComponent.Load).
    /// </summary>
    public class UnitContainer : ABindContainer<UnitContainer, UnitEns>
    {
        public new IEnumerable<UnitEns> Values => base.Values.Cast<UnitEns>();

        public override string DataKey => RedisConst.KEY_USER_UNIT;

        public Dictionary<int, List<long>> ID2List;

        public Dictionary<int, List<long>> Quality2List;

        public int HeroCount;

        public UnitContainer(DDomain domain, DData db) : base(domain, db)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return UnitEns.Create(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// Builds the indexes from the units held now.
        /// </summary>
        protected override void OnBind()
        {
            this.ID2List = new Dictionary<int, List<long>>();
            this.Quality2List = new Dictionary<int, List<long>>();
            this.HeroCount = 0;
        }

        public UnitEns GetUnit(long iid)
        {
            return this.Query<UnitEns>(RadixHelper.UID(iid));
        }

        public UnitEns GetUnit(string iid)
        {
            return this.Query<UnitEns>(iid);
        }

        /// <summary>
        /// A copy of the indexes, to remove from while walking it.
        /// </summary>
        public List<string> MutableKeys => new List<string>(this.Keys);
    }
}
