/*
 * Holds one row of the equipment drop table: a Chapter, Quality, Item and Rate. Each getter fills
 * every field from the row through Initialize on first access.
 */
using System;
using ETModel;
using numType = System.Int64;

namespace ETHotfix
{
	/// <summary>
	/// 装备掉落
	/// </summary>
	public partial class EquipDropConfig : IConfig
	{
		//---filed-start---
		//---filed-end---

        /// <summary>
        /// 装备掉落
        /// </summary>
        protected int m_Chapter      ;
        public int Chapter	            { get {
                Initialize();
                return m_Chapter; }
            protected set                {
                m_Chapter = value;
            } }
        /// <summary>
        /// 装备掉落
        /// </summary>
        protected int m_Quality      ;
        public int Quality	            { get {
                Initialize();
                return m_Quality; }
            protected set                {
                m_Quality = value;
            } }
        /// <summary>
        /// 装备掉落
        /// </summary>
        protected int m_Item      ;
        public int Item	            { get {
                Initialize();
                return m_Item; }
            protected set                {
                m_Item = value;
            } }
        /// <summary>
        /// 装备掉落
        /// </summary>
        protected int m_Rate      ;
        public int Rate	            { get {
                Initialize();
                return m_Rate; }
            protected set                {
                m_Rate = value;
            } }

        /// <summary>
        /// 该类型是否存在动态数据
        /// </summary>
		public EquipDropConfig()
		{
            // Sets the inherited m_HasBonus flag to false for every drop row.
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            // Once initialized, later getter calls return false at once instead of querying the
            // row again.
            if (m_Initialized)
            {
                return false;
            }
            // The setters assign the fields directly, so these writes do not re-enter Initialize.
            // All four columns are read as int, and the category later casts Quality to the
            // Quality enum.
            Chapter = QueryInt("Chapter");
            Quality = QueryInt("Quality");
            Item = QueryInt("Item");
            Rate = QueryInt("Rate");
            //---construct-start---
            //---construct-end---
            return base.Initialize();
        }
	}
}
