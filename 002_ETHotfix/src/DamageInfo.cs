/*
 * Holds one unit's damage, suffered and cure totals with a rank for each, plus display data, and
 * writes itself in a compact binary form. A camp number and a unit id are packed into one int,
 * m_CombineId. AfterInit unpacks it into CampNo and UnitId, both after construction and after
 * Deserialize. GetValue, AddValue, GetRank and SetRank share one type code: 1 is suffered, 2 is
 * cure and any other value is damage.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 伤害信息
    /// </summary>
    [JsonBinary(101)]
    public class DamageInfo : AJsonBinary<DamageInfo>
    {
        public int UnitId;

        public long Damage;

        public long Suffer;

        public long Cure;

        public int DamageRank;

        public int SufferRank;

        public int CureRank;

        /// <summary>
        /// 等级
        /// </summary>
        public int Level;

        /// <summary>
        /// unit的品质是id品质非元素品质
        /// </summary>
        public int Quality;

        /// <summary>
        /// 模型
        /// </summary>
        public string Model;

        /// <summary>
        /// 是否死亡
        /// </summary>
        public bool IsDie;


        /// <summary>
        /// Derived from m_CombineId by AfterInit; nothing else sets it.
        /// </summary>
        public int CampNo;
        // 此属性仅用于数据交互传输
        private int m_CombineId;


        public DamageInfo(int unitId, int rank, int level, int quality, string model)
        {
            this.Damage = 0;
            this.Suffer = 0;
            this.Cure = 0;
            this.m_CombineId = unitId;
            // All three ranks start at the same position.
            this.SufferRank = rank;
            this.DamageRank = rank;
            this.CureRank = rank;
            this.Level = level;
            this.Quality = quality;
            this.Model = model;
            this.IsDie = false;
            AfterInit();
        }

        /// <summary>
        /// Leaves every field at its default; Deserialize fills them in and then runs AfterInit.
        /// </summary>
        public DamageInfo() { }

        private void AfterInit()
        {
            // Ids above M are split into camp and unit. Example with M = MathUtil.Pow(7):
            // GetCombineId(2, 35) gives 2*M+35, which splits back into CampNo 2 and UnitId 35 as
            // long as the unit id is below M.
            int maxCardNo = MathUtil.Pow(7);
            if (this.m_CombineId > maxCardNo)
            {
                CampNo = this.m_CombineId / maxCardNo;
                UnitId = this.m_CombineId % maxCardNo;
            }
            else
            {
                CampNo = 0;
                UnitId = m_CombineId;
            }
        }

        public static int GetCombineId(int campNo, int unitId)
        {
            // A camp of 0 or below leaves the unit id unpacked.
            if (campNo <= 0)
            {
                return unitId;
            }

            int maxCardNo = MathUtil.Pow(7);
            return campNo * maxCardNo + unitId;
        }

        public long GetValue(int type)
        {
            switch (type)
            {
                case 1: // 承受
                    return Suffer;
                case 2: // 治疗
                    return Cure;
                default:
                    return Damage;
            }
        }

        public void AddValue(int type, long value)
        {
            switch (type)
            {
                case 1: // 承受
                    Suffer += value;
                    break;
                case 2: // 治疗
                    Cure += value;
                    break;
                default:
                    Damage += value;
                    break;
            }
        }

        public int GetRank(int type)
        {
            switch (type)
            {
                case 1: // 承受
                    return SufferRank;
                case 2: // 治疗
                    return CureRank;
                default:
                    return DamageRank;
            }
        }

        public void SetRank(int type, int rank)
        {
            switch (type)
            {
                case 1: // 承受
                    SufferRank = rank;
                    break;
                case 2: // 治疗
                    CureRank = rank;
                    break;
                default:
                    DamageRank = rank;
                    break;
            }
        }

        public override void Serialize(BufferWriter writer)
        {
            // Ranks, CampNo and UnitId are not written. After Deserialize the ranks are 0 and
            // CampNo and UnitId are recomputed. Deserialize must read the fields in exactly this
            // order.
            writer.WriteVarLenInt32(m_CombineId);
            writer.WriteVarLenInt64(Damage);
            writer.WriteVarLenInt64(Suffer);
            writer.WriteVarLenInt64(Cure);
            writer.WriteInt16(Level);
            writer.WriteInt8(Quality);
            writer.WriteString(Model);
            writer.WriteBool(IsDie);
        }

        public override void Deserialize(BufferReader reader)
        {
            m_CombineId = reader.ReadVarLenInt32();
            Damage = reader.ReadVarLenInt64();
            Suffer = reader.ReadVarLenInt64();
            Cure = reader.ReadVarLenInt64();
            Level = reader.ReadInt16();
            Quality = reader.ReadInt8();
            Model = reader.ReadString();
            IsDie = reader.ReadBool();
            AfterInit();
        }
    }
}
