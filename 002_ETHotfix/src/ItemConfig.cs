using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One item of the item table.
	/// </summary>
	public class ItemConfig : IConfig
	{
		protected ItemType m_ItemType;
		protected int m_ChildType;
		protected int m_Quality;
		protected string m_Name;
		protected int m_Compound;
		protected int m_CompoundNum;
		protected bool m_IsUse;
		protected int m_Limit;
		protected bool m_NoSpace;
		protected UnitType m_UnitType;
		protected DData m_Other;

		public ItemType ItemType { get { Initialize(); return m_ItemType; } protected set { m_ItemType = value; } }
		public int ChildType { get { Initialize(); return m_ChildType; } protected set { m_ChildType = value; } }
		public int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public string Name { get { Initialize(); return m_Name; } protected set { m_Name = value; } }
		// 合成的目标（碎片合成的英雄、星尘合成的道具）与所需数量
		public int Compound { get { Initialize(); return m_Compound; } protected set { m_Compound = value; } }
		public int CompoundNum { get { Initialize(); return m_CompoundNum; } protected set { m_CompoundNum = value; } }
		// 可直接使用
		public bool IsUse { get { Initialize(); return m_IsUse; } protected set { m_IsUse = value; } }
		// 持有上限，0为不限
		public int Limit { get { Initialize(); return m_Limit; } protected set { m_Limit = value; } }
		// 不占背包空间
		public bool NoSpace { get { Initialize(); return m_NoSpace; } protected set { m_NoSpace = value; } }
		public UnitType UnitType { get { Initialize(); return m_UnitType; } protected set { m_UnitType = value; } }
		// 其他参数（如灵魂石的各池权重 BlueProp、SSProp）
		public DData Other { get { Initialize(); return m_Other; } protected set { m_Other = value; } }

		/// <summary>
		/// The unit this item composes into (Compound), or null.
		/// </summary>
		public UnitConfig GetUnitConfig()
		{
			return Compound > 0 ? UnitConfigCategory.Instance.Get(Compound) : null;
		}

		/// <summary>
		/// The race of a quality-up material: its ChildType, as a soul stone's (guessed).
		/// </summary>
		public UnitRace GetUnitQualityUpItemRace()
		{
			return (UnitRace)ChildType;
		}

		/// <summary>
		/// Whether itemId names an item of the given type and num is a positive count.
		/// </summary>
		public static bool Validate(ItemType type, int itemId, int num)
		{
			ItemConfig config = ItemConfigCategory.Instance.Get(itemId);
			return config != null && num > 0 && config.ItemType.Is(type);
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ItemType = QueryEnum<ItemType>("ItemType");
			ChildType = QueryInt("ChildType");
			Quality = QueryInt("Quality");
			Name = QueryString("Name");
			Compound = QueryInt("Compound");
			CompoundNum = QueryInt("CompoundNum");
			IsUse = QueryBoolean("IsUse");
			Limit = QueryInt("Limit");
			NoSpace = QueryBoolean("NoSpace");
			UnitType = QueryEnum<UnitType>("UnitType");
			Other = QueryDataS("Other");
			return base.Initialize();
		}
	}
}
