
/*
 * Holds one relic's saved state: level, energy, a balance time and floor counters, each kept under
 * a short key in the entity's data through the base accessors. The numeric index is parsed into
 * the relic's class id when the entity is created.
 */
namespace ETModel
{
    public class RelicEns : IRoleEntity
    {
        public int ClassId { get; private set; }

        public int Level { get { return GetInt("lv", 0); } set { SetInt("lv", value); } }

        public int Energy { get { return GetInt("v", 0); } set { SetInt("v", value); } }
        public long BalanceTime { get { return GetLong("t", 0); } set { SetLong("t", value); } }
        public int OldValue1 { get { return GetInt("o1", 0); } set { SetLong("o1", value); } }
        public int OldValue2 { get { return GetInt("o2", 0); } set { SetLong("o2", value); } }
        public int Floors { get { return GetInt("fs", 0); } set { SetLong("fs", value); } }
        public int FloorsNum { get { return GetInt("fn", 0); } set { SetLong("fn", value); } }

        public RelicEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }

        /// <summary>
        /// Factory that takes the constructor's exact arguments and adds no logic of its own.
        /// </summary>
        public static RelicEns Create(DContainer container, string index, DData db, bool isDirty)
        {
            return new RelicEns(container, index, db, isDirty);
        }

        protected override void OnCreated()
        {
            // int.Parse throws FormatException on a non-numeric index, so relics must be indexed
            // by their class id number.
            ClassId = int.Parse(Index);
        }
    }
}
