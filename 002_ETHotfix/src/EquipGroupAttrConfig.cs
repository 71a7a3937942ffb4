/*
 * Holds one row of the equipment set-attribute table: a Group name, the Need piece count, a
 * Quality and an integer Value. All four are loaded from the row by Initialize when any getter
 * first runs.
 */
using System;
using ETModel;
using numType = System.Int64;

namespace ETHotfix
{
	/// <summary>
	/// 装备组合属性
	/// </summary>
	public partial class EquipGroupAttrConfig : IConfig
	{
		//---filed-start---
		//---filed-end---

        /// <summary>
        /// 装备组合属性
        /// </summary>
        protected string m_Group      ;
        /// <summary>
        /// The category stores this row's bonus in its results under this name.
        /// </summary>
        public string Group	            { get {
                Initialize();
                return m_Group; }
            protected set                {
                m_Group = value;
            } }
        /// <summary>
        /// 装备组合属性
        /// </summary>
        protected int m_Need      ;
        /// <summary>
        /// The category looks rows up by the id Need * 100 plus a quality part, so the table's ids
        /// must follow that pattern for a row to be found.
        /// </summary>
        public int Need	            { get {
                Initialize();
                return m_Need; }
            protected set                {
                m_Need = value;
            } }
        /// <summary>
        /// 装备组合属性
        /// </summary>
        protected int m_Quality      ;
        public int Quality	            { get {
                Initialize();
                return m_Quality; }
            protected set                {
                m_Quality = value;
            } }
        /// <summary>
        /// 装备组合属性
        /// </summary>
        protected int m_Value      ;
        /// <summary>
        /// Stored as a whole number. The category divides it by 100 when it reports the bonus, so
        /// 15 becomes 0.15.
        /// </summary>
        public int Value	            { get {
                Initialize();
                return m_Value; }
            protected set                {
                m_Value = value;
            } }

        /// <summary>
        /// 该类型是否存在动态数据
        /// </summary>
		public EquipGroupAttrConfig()
		{
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }
            Group = QueryString("Group");
            Need = QueryInt("Need");
            Quality = QueryInt("Quality");
            Value = QueryInt("Value");
            return base.Initialize();
        }
	}
}
