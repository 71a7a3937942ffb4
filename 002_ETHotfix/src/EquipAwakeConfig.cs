/*
 * Holds one row of the equipment awakening table: Level, BaseAttr, Exp, NeedStar and NeedEquip.
 * Each public getter calls Initialize before it returns its backing field, so the values are
 * filled from the row the first time any of them is read. After that, the m_Initialized check
 * keeps later calls from querying the row again. Initialize writes through the protected setters,
 * which touch only the fields, so filling the values never re-enters Initialize.
 */
using ETModel;
using System;
using numType = System.Int64;

namespace ETHotfix
{
	/// <summary>
	/// 装备突破
	/// </summary>
	public partial class EquipAwakeConfig : IConfig
	{
		//---filed-start---
		//---filed-end---

        /// <summary>
        /// 装备突破
        /// </summary>
        protected int m_Level ;
        public int Level {
            get {
                Initialize();
                return m_Level;
            }
            protected set
            {
                m_Level = value;
            }
        }
        /// <summary>
        /// 装备突破
        /// </summary>
        protected Fix64 m_BaseAttr ;
        public Fix64 BaseAttr {
            get {
                Initialize();
                return m_BaseAttr;
            }
            protected set
            {
                m_BaseAttr = value;
            }
        }
        /// <summary>
        /// 装备突破
        /// </summary>
        protected int m_Exp ;
        public int Exp {
            get {
                Initialize();
                return m_Exp;
            }
            protected set
            {
                m_Exp = value;
            }
        }
        /// <summary>
        /// 装备突破
        /// </summary>
        protected int m_NeedStar ;
        public int NeedStar {
            get {
                Initialize();
                return m_NeedStar;
            }
            protected set
            {
                m_NeedStar = value;
            }
        }
        /// <summary>
        /// 装备突破
        /// </summary>
        protected int m_NeedEquip ;
        public int NeedEquip {
            get {
                Initialize();
                return m_NeedEquip;
            }
            protected set
            {
                m_NeedEquip = value;
            }
        }

        /// <summary>
        /// 该类型是否存在动态数据
        /// </summary>
		public EquipAwakeConfig()
		{
            // Sets the inherited m_HasBonus flag to false for every awakening row.
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }
            // The column names must match the table headers exactly. BaseAttr is read as Fix64 so
            // fractional values stay fixed-point, and the other four columns are read as int.
            Level = QueryInt("Level");
            BaseAttr = QueryFix64("BaseAttr");
            Exp = QueryInt("Exp");
            NeedStar = QueryInt("NeedStar");
            NeedEquip = QueryInt("NeedEquip");
            // Runs only after all five columns are stored, and returns whatever the base
            // implementation reports.
            return base.Initialize();
        }
	}
}
