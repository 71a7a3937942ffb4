/*
 * Holds the per-quality ranges for attack, defense and HP of one part level and rolls random
 * values inside them. Each of the six arrays is indexed by quality minus 1. SelectBaseAttrs checks
 * every array and range before drawing, so a bad row yields no values instead of an index error.
 */
using ETModel;

namespace ETHotfix
{
    public class PartExBaseAttrConfig : IConfig
    {
        protected Fix64[] m_AttackMin; // 各品质攻击随机下限
        protected Fix64[] m_AttackMax; // 各品质攻击随机上限(含)
        protected Fix64[] m_DefenseMin; // 各品质防御随机下限
        protected Fix64[] m_DefenseMax; // 各品质防御随机上限(含)
        protected Fix64[] m_HpMin; // 各品质生命随机下限
        protected Fix64[] m_HpMax; // 各品质生命随机上限(含)

        /// <summary>
        /// Returns false, with all three outputs left at zero, when the quality is out of range, an
        /// array is null or too short, or a max is below its min. Otherwise it draws each stat
        /// independently between its own min and max.
        /// </summary>
        public bool SelectBaseAttrs(PartExQuality quality, out Fix64 attack, out Fix64 defense, out Fix64 hp)
        {
            attack = Fix64.zero;
            defense = Fix64.zero;
            hp = Fix64.zero;

            // Quality starts at 1, so quality 3 reads index 2 of every array. None, or any value
            // above 9, falls outside the range 0 to 8.
            int qualityIndex = (int)quality - 1;
            if (qualityIndex < 0 || qualityIndex >= PartExArtisanLevelConfigCategory.QualityCount ||
                !HasQualityIndex(AttackMin, qualityIndex) || !HasQualityIndex(AttackMax, qualityIndex) ||
                !HasQualityIndex(DefenseMin, qualityIndex) || !HasQualityIndex(DefenseMax, qualityIndex) ||
                !HasQualityIndex(HpMin, qualityIndex) || !HasQualityIndex(HpMax, qualityIndex) ||
                AttackMax[qualityIndex] < AttackMin[qualityIndex] ||
                DefenseMax[qualityIndex] < DefenseMin[qualityIndex] ||
                HpMax[qualityIndex] < HpMin[qualityIndex])
            {
                return false;
            }

            attack = RandomX.I.Next(AttackMin[qualityIndex], AttackMax[qualityIndex], 10000);
            defense = RandomX.I.Next(DefenseMin[qualityIndex], DefenseMax[qualityIndex], 10000);
            hp = RandomX.I.Next(HpMin[qualityIndex], HpMax[qualityIndex], 10000);
            return true;
        }

        /// <summary>
        /// Guards array access; the caller has already ruled out negative indexes.
        /// </summary>
        private bool HasQualityIndex(Fix64[] values, int index)
        {
            return values != null && index < values.Length;
        }

        public Fix64[] AttackMin { get { Initialize(); return m_AttackMin; } protected set { m_AttackMin = value; } }
        public Fix64[] AttackMax { get { Initialize(); return m_AttackMax; } protected set { m_AttackMax = value; } }
        public Fix64[] DefenseMin { get { Initialize(); return m_DefenseMin; } protected set { m_DefenseMin = value; } }
        public Fix64[] DefenseMax { get { Initialize(); return m_DefenseMax; } protected set { m_DefenseMax = value; } }
        public Fix64[] HpMin { get { Initialize(); return m_HpMin; } protected set { m_HpMin = value; } }
        public Fix64[] HpMax { get { Initialize(); return m_HpMax; } protected set { m_HpMax = value; } }

        public PartExBaseAttrConfig()
        {
            m_HasBonus = false;
        }

        /// <summary>
        /// Reads the six arrays on the first call only. Each property getter calls this first.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized) { return false; }

            AttackMin = QueryFix64ArrayS("AttackMin");
            AttackMax = QueryFix64ArrayS("AttackMax");
            DefenseMin = QueryFix64ArrayS("DefenseMin");
            DefenseMax = QueryFix64ArrayS("DefenseMax");
            HpMin = QueryFix64ArrayS("HpMin");
            HpMax = QueryFix64ArrayS("HpMax");
            return base.Initialize();
        }
    }
}
