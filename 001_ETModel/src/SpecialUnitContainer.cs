using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 特殊偶（键为IID）: the units a role holds apart from its army (lent by the trial, the secret
    /// map, hero poetry...: their UnitEnsType is kept under the "step" key), indexed by unit id
    /// (ID2List) and by that type (Type2List) once Bind runs (SpecialUnitContainerExtension.Awake);
    /// from then on every unit that comes in or goes out goes through BindProxy (bound by
    /// RoleComponent.Load).
    /// </summary>
    public class SpecialUnitContainer : ABindContainer<SpecialUnitContainer, UnitEns>
    {
        public override string DataKey => RedisConst.KEY_USER_SPECIAL_UNIT;

        public Dictionary<int, List<long>> ID2List;

        public Dictionary<int, List<long>> Type2List;

        public SpecialUnitContainer(DDomain domain, DData db) : base(domain, db)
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
            this.Type2List = new Dictionary<int, List<long>>();
        }

        public UnitEns GetUnit(long iid)
        {
            return this.Query<UnitEns>(RadixHelper.UID(iid));
        }
    }
}
