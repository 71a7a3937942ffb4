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
		protected Quality m_Quality;

		public ItemType ItemType { get { Initialize(); return m_ItemType; } protected set { m_ItemType = value; } }
		public int ChildType { get { Initialize(); return m_ChildType; } protected set { m_ChildType = value; } }
		public Quality Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ItemType = QueryEnum<ItemType>("ItemType");
			ChildType = QueryInt("ChildType");
			Quality = QueryEnum<Quality>("Quality");
			return base.Initialize();
		}
	}
}
