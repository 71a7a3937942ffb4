/*
 * Holds one row of the collection attribute table, loaded lazily on the first property read. The
 * attribute value grows linearly with level and, in the two-argument overload, with star as well.
 * GetLimit gives a cap that grows per star, and rows whose Type is Condition also use Cond,
 * Require and Limit.
 */
namespace ETHotfix
{
	using System;
	using ETModel;
	using MongoDB.Bson.Serialization.Attributes;
	// 属性表
	public class CollectionAttrConfig : BaseAttrConfig
	{
		protected string m_Attr;
		protected ArtifactAttrType m_Type;
		protected Fix64 m_Value;
		protected Fix64 m_Grow;
		protected Fix64 m_StarGrow;
		protected string m_Cond;
		protected int m_Require;
		protected int m_Limit;
		protected int m_LimitGrow;
		protected int m_Item;

		//基础配置，不含星级，星级属性需要额外计算
        public override Fix64 GetValue(int level = 0)
        {
			return Value + Grow * level;
		}

		//含星级
		public Fix64 GetValue(int level, int star)
		{
			return Value + Grow * level + StarGrow * star;
		}

        /// <summary>
        /// Limit 5 with LimitGrow 1 at star 3 gives 8.
        /// </summary>
        public int GetLimit(int star)
		{
			return Limit + LimitGrow * star;
		}

		public override string Attr
		{
			get
			{
				Initialize();
				return m_Attr;
			}
			protected set
			{
				m_Attr = value;
			}
		}
		public ArtifactAttrType Type
		{
			get
			{
				Initialize();
				return m_Type;
			}
			protected set
			{
				m_Type = value;
			}
		}
		public override Fix64 Value
		{
			get
			{
				Initialize();
				return m_Value;
			}
			protected set
			{
				m_Value = value;
			}
		}
		public override Fix64 Grow
		{
			get
			{
				Initialize();
				return m_Grow;
			}
			protected set
			{
				m_Grow = value;
			}
		}
		public Fix64 StarGrow
		{
			get
			{
				Initialize();
				return m_StarGrow;
			}
			protected set
			{
				m_StarGrow = value;
			}
		}
		public string Cond
		{
			get
			{
				Initialize();
				return m_Cond;
			}
			protected set
			{
				m_Cond = value;
			}
		}
		public int Require
		{
			get
			{
				Initialize();
				return m_Require;
			}
			protected set
			{
				m_Require = value;
			}
		}
		public int Limit
		{
			get
			{
				Initialize();
				return m_Limit;
			}
			protected set
			{
				m_Limit = value;
			}
		}
		public int LimitGrow
		{
			get
			{
				Initialize();
				return m_LimitGrow;
			}
			protected set
			{
				m_LimitGrow = value;
			}
		}
		public override int Item
		{
			get
			{
				Initialize();
				return m_Item;
			}
			protected set
			{
				m_Item = value;
			}
		}

		public CollectionAttrConfig()
		{
			m_HasBonus = false;
		}

		/// <summary>
		/// QueryEnum parses Type into ArtifactAttrType, and the Fix64 fields use QueryFix64 so the
		/// growth math stays in fixed point.
		/// </summary>
		public override bool Initialize()
		{
			if(m_Initialized)
				return false;
			Attr = base.QueryString("Attr");
			Type = base.QueryEnum<ArtifactAttrType>("Type");
			Value = base.QueryFix64("Value");
			Grow = base.QueryFix64("Grow");
			StarGrow = base.QueryFix64("StarGrow");
			Cond = base.QueryString("Cond");
			Require = base.QueryInt("Require");
			Limit = base.QueryInt("Limit");
			LimitGrow = base.QueryInt("LimitGrow");
			Item = base.QueryInt("Item");
			return base.Initialize();
		}
	}
}
