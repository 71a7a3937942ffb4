/*
 * Holds one row of the equipment set-skill table: four member item ids plus the Need1/Skill1 and
 * Need2/Skill2 pairs, all loaded by Initialize on the first getter call. GetItems lists the four
 * member ids in column order. GetEquip picks the member whose item config matches a given
 * equipment slot. The category uses GetItems to map each item id back to its set row.
 */
using System;
using ETModel;
using System.Collections.Generic;
using numType = System.Int64;

namespace ETHotfix
{
	/// <summary>
	/// 装备组合技能
	/// </summary>
	public partial class EquipGroupSkillConfig : IConfig
	{
		//---filed-start---
		public const int Atk = 1;
		public const int Def = 3;
		//---filed-end---

        /// <summary>
        /// 装备组合技能
        /// </summary>
        protected int m_Item1      ;
        public int Item1	            { get {
                Initialize();
                return m_Item1; }
            protected set                {
                m_Item1 = value;
            } }
        /// <summary>
        /// 装备组合技能
        /// </summary>
        protected int m_Item2      ;
        public int Item2	            { get {
                Initialize();
                return m_Item2; }
            protected set                {
                m_Item2 = value;
            } }
        /// <summary>
        /// 装备组合技能
        /// </summary>
        protected int m_Item3      ;
        public int Item3	            { get {
                Initialize();
                return m_Item3; }
            protected set                {
                m_Item3 = value;
            } }
        /// <summary>
        /// 装备组合技能
        /// </summary>
        protected int m_Item4      ;
        public int Item4	            { get {
                Initialize();
                return m_Item4; }
            protected set                {
                m_Item4 = value;
            } }
        /// <summary>
        /// 装备组合技能
        /// </summary>
        protected int m_Need1      ;
        public int Need1	            { get {
                Initialize();
                return m_Need1; }
            protected set                {
                m_Need1 = value;
            } }
        /// <summary>
        /// 装备组合技能
        /// </summary>
        protected int m_Skill1      ;
        public int Skill1	            { get {
                Initialize();
                return m_Skill1; }
            protected set                {
                m_Skill1 = value;
            } }
        /// <summary>
        /// 装备组合技能
        /// </summary>
        protected int m_Need2      ;
        public int Need2	            { get {
                Initialize();
                return m_Need2; }
            protected set                {
                m_Need2 = value;
            } }
        /// <summary>
        /// 装备组合技能
        /// </summary>
        protected int m_Skill2      ;
        public int Skill2	            { get {
                Initialize();
                return m_Skill2; }
            protected set                {
                m_Skill2 = value;
            } }
        //---func-start---
        public List<int> GetItems()
		{
			// Builds a new list on each call, always with four entries in Item1 to Item4 order,
			// including any ids that are 0.
			List<int> items = new List<int>();
			items.Add(Item1);
			items.Add(Item2);
			items.Add(Item3);
			items.Add(Item4);
			return items;
		}

		/// <summary>
		/// Each member's ChildType is turned into a flag by shifting 1, so ChildType 2 gives
		/// (EquipType)4, and CompareUtil.Is tests that flag against equipType. The first matching
		/// member id in Item1 to Item4 order wins, and 0 means no member matched.
		/// </summary>
		public int GetEquip(EquipType equipType)
		{
			List<int> items = GetItems();
			foreach (var item in items)
			{
				var itemConfig = ItemConfigCategory.Instance.Get(item);
				if (CompareUtil.Is(equipType, (EquipType)(1 << itemConfig.ChildType)))
				{
					return item;
				}
			}
			return 0;
		}

		//---func-end---

        /// <summary>
        /// 该类型是否存在动态数据
        /// </summary>
		public EquipGroupSkillConfig()
		{
            // Sets the inherited m_HasBonus flag to false for every set-skill row.
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            // Once initialized, later calls from the getters return false without reading the row
            // again.
            if (m_Initialized)
            {
                return false;
            }
            // The setters write the fields directly, so these assignments never re-enter
            // Initialize through a getter. All eight columns are read as int.
            Item1 = QueryInt("Item1");
            Item2 = QueryInt("Item2");
            Item3 = QueryInt("Item3");
            Item4 = QueryInt("Item4");
            Need1 = QueryInt("Need1");
            Skill1 = QueryInt("Skill1");
            Need2 = QueryInt("Need2");
            Skill2 = QueryInt("Skill2");
            //---construct-start---
            //---construct-end---
            return base.Initialize();
        }
	}
}
