using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 共鸣: the resonance of a role's units (the resonated units, their shared level and its
    /// limit, the slots, their cooldowns and unlock flags) and of its holy items and equipment.
    /// </summary>
    public class ResonanceInfo : IRoleObject
    {
        /// <summary>
        /// One unlock flag per unit slot.
        /// </summary>
        private static readonly BitFlagValue s_UnitSlotFlags = new BitFlagValue("0a", 1);

        /// <summary>
        /// The packed resonance value of each equip type (ResonanceInfoExtension's bit layout, 31 bits), by the type's number.
        /// </summary>
        public static readonly FragmentValue EquipResonanceValue = new FragmentValue("p11", 32);

        public override string DataKey
        {
            get { return "resonance"; }
        }

        public ResonanceInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        //共鸣等级
        public int UnitLevel
        {
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

        //共鸣等级的阶
        public int UnitResLevelStep
        {
            get { return GetInt("p2", 0); }
            set { SetInt("p2", value); }
        }

        //共鸣等级上限, 0 为不限
        public int UnitLimitLevel
        {
            get { return GetInt("p3", 0); }
            set { SetInt("p3", value); }
        }

        //共鸣的单位(iid)
        public List<string> Units
        {
            get { return GetStringList("p4"); }
            set { Set("p4", value); }
        }

        //槽位: 种类和槽位为键
        public DData SlotData
        {
            get { return GetData("p5"); }
            set { SetData("p5", value); }
        }

        //槽位冷却结束时间
        public DData SlotCool
        {
            get { return GetData("p6"); }
            set { SetData("p6", value); }
        }

        //圣物共鸣等级, -1 为未共鸣
        public int HolyLevel
        {
            get { return GetInt("p7", -1); }
            set { SetInt("p7", value); }
        }

        public List<int> HolyItems
        {
            get { return GetIntList("p8"); }
            set { Set("p8", value); }
        }

        //圣核等级
        public int HolyCoreLevel
        {
            get { return GetInt("p9", 0); }
            set { SetInt("p9", value); }
        }

        //金装: 装备类型和单位为键, 套装为值
        public DData GoldEquips
        {
            get { return GetData("p10"); }
            set { SetData("p10", value); }
        }

        //装备共鸣: 装备类型为键 (the battle reads it from the team's copy of the data: BattleTeamData)
        public int GetEquipValue(int equipType)
        {
            return EquipResonanceValue.Get(this, equipType);
        }

        public void SetEquipInfo(int equipType, int value)
        {
            EquipResonanceValue.Set(this, equipType, value);
        }

        public bool GetUnitSlotFlag(int slot)
        {
            return s_UnitSlotFlags.Check(this, slot);
        }

        public void SetUnitSlotFlag(int slot)
        {
            s_UnitSlotFlags.Set(this, slot);
        }

        /// <summary>
        /// How many of the unit slots 0 to max are unlocked.
        /// </summary>
        public int GetTotalUnitSlotFlag(int max)
        {
            return s_UnitSlotFlags.TotalTrue(this, max);
        }

        /// <summary>
        /// Forgets all resonance.
        /// </summary>
        public void Clear()
        {
            this.m_Data.Clear();
            this.SetDirty();
        }
    }
}
