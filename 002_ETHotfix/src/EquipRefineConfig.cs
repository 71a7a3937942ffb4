/*
 * Reads one refine row: the level cap and up to three item and count pairs, each pair sharing its
 * number (Item2 goes with ItemCount2). The attribute part comes from MultiAttrConfigBase, whose
 * Initialize runs after these reads.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One equipment refine row: its cap and costs, and the attributes the refine level gives (Attr1/AttrValue1…, as EquipHelper adds them).
	/// </summary>
	public class EquipRefineConfig : MultiAttrConfigBase
	{
		protected int m_MaxLevel;
		protected int m_Item1;
		protected int m_ItemCount1;
		protected int m_Item2;
		protected int m_ItemCount2;
		protected int m_Item3;
		protected int m_ItemCount3;

		// 精炼的等级上限；消耗的道具与数量（最多三种）
		public int MaxLevel { get { Initialize(); return m_MaxLevel; } protected set { m_MaxLevel = value; } }
		public int Item1 { get { Initialize(); return m_Item1; } protected set { m_Item1 = value; } }
		public int ItemCount1 { get { Initialize(); return m_ItemCount1; } protected set { m_ItemCount1 = value; } }
		public int Item2 { get { Initialize(); return m_Item2; } protected set { m_Item2 = value; } }
		public int ItemCount2 { get { Initialize(); return m_ItemCount2; } protected set { m_ItemCount2 = value; } }
		public int Item3 { get { Initialize(); return m_Item3; } protected set { m_Item3 = value; } }
		public int ItemCount3 { get { Initialize(); return m_ItemCount3; } protected set { m_ItemCount3 = value; } }

		public override bool Initialize()
		{
			// Every getter calls Initialize, but this guard stops a second load; the setters used
			// below don't call it, so loading doesn't recurse.
			if (m_Initialized)
				return false;
			MaxLevel = QueryInt("MaxLevel");
			Item1 = QueryInt("Item1");
			ItemCount1 = QueryInt("ItemCount1");
			Item2 = QueryInt("Item2");
			ItemCount2 = QueryInt("ItemCount2");
			Item3 = QueryInt("Item3");
			ItemCount3 = QueryInt("ItemCount3");
			// Handing on to base.Initialize lets the base class finish initialization and supply
			// the result.
			return base.Initialize();
		}
	}
}
