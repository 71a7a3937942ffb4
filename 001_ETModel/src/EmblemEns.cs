using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 纹章: an emblem of the role, an item kept under its IID (locked emblems are no material).
    /// Equiper is the unit that wears it; Equipers the units of the other slots that share it.
    /// The storage keys are guessed from the neighbouring entities (EquipEns, HeroEquipEns).
    /// </summary>
    public class EmblemEns : ItemEns
    {
        public int Level
        {
            get { return GetInt("lv", 0); }
            set { SetInt("lv", value); }
        }

        // 额外品质：显示的ClassId为ClassId + ExtQuality
        public int ExtQuality
        {
            get { return GetInt("eq", 0); }
            set { SetInt("eq", value); }
        }

        // 属性加成（百分比）
        public int Attr
        {
            get { return GetInt("at", 0); }
            set { SetInt("at", value); }
        }

        // 技能冷却缩减（百分比）
        public int CD
        {
            get { return GetInt("cd", 0); }
            set { SetInt("cd", value); }
        }

        public long Equiper
        {
            get { return GetLong("er", 0); }
            set { SetLong("er", value); }
        }

        /// <summary>
        /// Null until a unit is listed; callers change the list and set it back to mark it dirty.
        /// </summary>
        public List<long> Equipers
        {
            get { return GetLongList("ers"); }
            set { Set("ers", value); }
        }

        /// <summary>
        /// The skills in the emblem's slots, one entry a slot (skill id * 1000 + skill power, as
        /// EmblemEnsExtension builds keys; the encoding and keys are guessed from the callers).
        /// Callers change the list and set it back to mark it dirty.
        /// </summary>
        public List<long> Slots
        {
            get { return GetLongList("sl"); }
            set { Set("sl", value); }
        }

        // 重置后待保存的技能（CMD_EMBLEM_RESETSAVE 存入 Slots）
        public List<long> TempSlots
        {
            get { return GetLongList("tsl"); }
            set { Set("tsl", value); }
        }

        // 重置次数积累的稀有值，CMD_EMBLEM_SELECT 消耗它选择技能
        public int RareValue
        {
            get { return GetInt("rv", 0); }
            set { SetInt("rv", value); }
        }

        public bool IsEquip { get { return this.Equiper > 0; } }

        public new static EmblemEns Create(DContainer container, string index, DData db, bool isDirty)
        {
            return new EmblemEns(container, index, db, isDirty);
        }

        public EmblemEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }
    }
}
