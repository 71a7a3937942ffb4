/*
 * Wraps a throne entry as an EquipEns with a level that defaults to 1, injection values and a list
 * of unit ids. IsEquip and GetUnitPos both read that list. OnCreated sets ClassId from the index
 * when the index parses as an int.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 王座
    /// </summary>
    public class ThroneEns : EquipEns
    {
        public static ThroneEns Create(DContainer container, string index, DData db, bool isDirty)
        {
            return new ThroneEns(container, index, db, isDirty);
        }
	
        /// <summary>
        /// 守护兵团的等级
        /// </summary>
        public override int Level
        {
            get { return GetInt("lv", 1); }
            set { SetInt("lv", value); }
        }

        /// <summary>
        /// 注入灵力次数
        /// </summary>
        public int Inject
        {
            get { return GetInt("it", 0); }
            set { SetInt("it", value); }
        }

        public bool Injected
        {
            get
            {
                return GetBoolean("itd", false);
            }
            set
            {
                SetBoolean("itd", value);
            }
        }

        public List<long> Units
        {
            get { return GetLongList("us"); }
            set { Set("us", value); }
        }

        public override bool IsEquip
        {
            get
            {
                // Only the first slot decides: an absent or empty list is not equipped, and
                // otherwise the first id must be positive.
                if (Units == null || Units.Count <= 0)
                {
                    return false;
                }
                return Units[0] > 0;
            }
        }

        public ThroneEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }

        /// <summary>
        /// The slot the unit holds on the throne; -1 when it holds none.
        /// </summary>
        public int GetUnitPos(long unitIID)
        {
            // Units is read once per call, and a null list short-circuits to -1 instead of
            // throwing.
            return Units?.IndexOf(unitIID) ?? -1;
        }

        protected override void OnCreated()
        {
            // An index that is not an integer leaves ClassId as it was.
            if (int.TryParse(m_Index, out int result))
            {
                ClassId = result;
            }
        }
    }
}
