/*
 * Holds one row of the equipment enhancement table: a level band for one EquipType from MinLevel
 * to MaxLevel, with its experience costs, two attribute name and per-level value pairs, and item
 * cost columns. Every getter fills all the fields from the row through Initialize on first access.
 * GetLevelExp scales the per-level Exp by a level.
 */
using System;
using ETModel;
using numType = System.Int64;

namespace ETHotfix
{
	/// <summary>
	/// 装备强化
	/// </summary>
	public partial class EquipLevelConfig : IConfig
	{
		//---filed-start---
		//---filed-end---

        /// <summary>
        /// 装备强化
        /// </summary>
        public int GetLevelExp(int level)
		{
			// Example: Exp 20 at level 3 gives 60. The category's own GetLevelExp instead adds
			// BExp and counts levels from MinLevel.
			return this.Exp * level;
		}
		/// <summary>
        /// 装备强化
        /// </summary>
        protected EquipType m_EquipType      ;
        /// <summary>
        /// The category uses this to pick one of four per-type band tables. A value other than
        /// Weapon, Helmet, Armor or Jewelry makes the category's load throw at the dictionary
        /// indexer.
        /// </summary>
        public EquipType EquipType	            { get {
                Initialize();
                return m_EquipType; }
            protected set                {
                m_EquipType = value;
            } }
        /// <summary>
        /// 装备强化
        /// </summary>
        protected int m_MinLevel      ;
        /// <summary>
        /// Lower bound of the band. The category measures both experience and attribute gains as
        /// level minus MinLevel.
        /// </summary>
        public int MinLevel	            { get {
                Initialize();
                return m_MinLevel; }
            protected set                {
                m_MinLevel = value;
            } }
        /// <summary>
        /// 装备强化
        /// </summary>
        protected int m_MaxLevel      ;
        /// <summary>
        /// The category keys bands by this value and treats a level as inside the band when it is
        /// at most MaxLevel.
        /// </summary>
        public int MaxLevel	            { get {
                Initialize();
                return m_MaxLevel; }
            protected set                {
                m_MaxLevel = value;
            } }
        /// <summary>
        /// 装备强化
        /// </summary>
        protected int m_BExp      ;
        /// <summary>
        /// The base experience at MinLevel in the category's GetLevelExp, which adds Exp for each
        /// level above it.
        /// </summary>
        public int BExp	            { get {
                Initialize();
                return m_BExp; }
            protected set                {
                m_BExp = value;
            } }
        /// <summary>
        /// 装备强化
        /// </summary>
        protected int m_Exp      ;
        public int Exp	            { get {
                Initialize();
                return m_Exp; }
            protected set                {
                m_Exp = value;
            } }
        /// <summary>
        /// 装备强化
        /// </summary>
        protected string m_Attr1      ;
        /// <summary>
        /// The attribute name used as the key when the category adds levelDiff * AttrValue1 into an
        /// attribute dictionary.
        /// </summary>
        public string Attr1	            { get {
                Initialize();
                return m_Attr1; }
            protected set                {
                m_Attr1 = value;
            } }
        /// <summary>
        /// 装备强化
        /// </summary>
        protected Fix64 m_AttrValue1      ;
        public Fix64 AttrValue1	            { get {
                Initialize();
                return m_AttrValue1; }
            protected set                {
                m_AttrValue1 = value;
            } }
        /// <summary>
        /// 装备强化
        /// </summary>
        protected string m_Attr2      ;
        public string Attr2	            { get {
                Initialize();
                return m_Attr2; }
            protected set                {
                m_Attr2 = value;
            } }
        /// <summary>
        /// 装备强化
        /// </summary>
        protected Fix64 m_AttrValue2      ;
        public Fix64 AttrValue2	            { get {
                Initialize();
                return m_AttrValue2; }
            protected set                {
                m_AttrValue2 = value;
            } }
        /// <summary>
        /// 装备强化
        /// </summary>
        protected int m_Item      ;
        public int Item	            { get {
                Initialize();
                return m_Item; }
            protected set                {
                m_Item = value;
            } }
        /// <summary>
        /// 装备强化
        /// </summary>
        protected ItemType m_ItemType      ;
        public ItemType ItemType	            { get {
                Initialize();
                return m_ItemType; }
            protected set                {
                m_ItemType = value;
            } }
        /// <summary>
        /// 装备强化
        /// </summary>
        protected int m_ItemCount      ;
        public int ItemCount	            { get {
                Initialize();
                return m_ItemCount; }
            protected set                {
                m_ItemCount = value;
            } }

        /// <summary>
        /// 该类型是否存在动态数据
        /// </summary>
		public EquipLevelConfig()
		{
            // Sets the inherited m_HasBonus flag to false for every enhancement row.
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }
            // EquipType and ItemType are parsed through QueryEnum, and the attribute values
            // through QueryFix64 so they stay fixed-point. The setters write the fields directly,
            // so this never re-enters Initialize.
            EquipType = QueryEnum<EquipType>("EquipType");
            MinLevel = QueryInt("MinLevel");
            MaxLevel = QueryInt("MaxLevel");
            BExp = QueryInt("BExp");
            Exp = QueryInt("Exp");
            Attr1 = QueryString("Attr1");
            AttrValue1 = QueryFix64("AttrValue1");
            Attr2 = QueryString("Attr2");
            AttrValue2 = QueryFix64("AttrValue2");
            Item = QueryInt("Item");
            ItemType = QueryEnum<ItemType>("ItemType");
            ItemCount = QueryInt("ItemCount");
            //---construct-start---
            //---construct-end---
            return base.Initialize();
        }
	}
}
