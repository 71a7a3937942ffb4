using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A role's units (heroes, parts, the castle...), each an UnitEns under its IID's UID, indexed by
    /// unit id (ID2List) and by quality (Quality2List). The indexes are kept by the Hotfix through
    /// BindProxy (UnitContainerExtension.Bind), bound once the container is awake.
    /// </summary>
    public class UnitContainer : IRoleContainer
    {
        public static Action<UnitContainer, UnitEns, bool> BindProxy;

        // The key it is saved under in the role's data is a guess (the redis key of a user's units).
        public override string DataKey => "units";

        public Dictionary<int, List<long>> ID2List = new Dictionary<int, List<long>>();

        public Dictionary<int, List<long>> Quality2List = new Dictionary<int, List<long>>();

        public int HeroCount;

        private bool m_Awake;

        public UnitContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return UnitEns.Create(this, index, entityDB, isDirty);
        }

        protected override void OnAddEntity(DEntity entity, bool isRemove)
        {
            if (this.m_Awake && entity is UnitEns ens)
            {
                BindProxy?.Invoke(this, ens, !isRemove);
            }
        }

        public int Count
        {
            get
            {
                int count = 0;
                foreach (DEntity _ in this.Values)
                {
                    count++;
                }

                return count;
            }
        }

        public List<string> MutableKeys => new List<string>(this.Keys);

        public UnitEns GetUnit(long iid)
        {
            return this.Query<UnitEns>(iid.UID());
        }

        /// <summary>
        /// Indexes the units loaded with the role.
        /// </summary>
        public void Bind()
        {
            foreach (DEntity entity in new List<DEntity>(this.Values))
            {
                BindProxy?.Invoke(this, (UnitEns)entity, true);
            }
        }

        /// <summary>
        /// From now on every unit that comes in or goes out is indexed.
        /// </summary>
        public void DoAwake()
        {
            this.m_Awake = true;
        }
    }
}
