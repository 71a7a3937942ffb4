/*
 * Holds one entry with a string Name and three ints: Diamond, Item and ItemNum. Every getter calls
 * Initialize; its first run fills the four fields from their same-named columns and returns the
 * base result. The constructor sets m_HasBonus to false.
 */
using ETModel;

namespace ETHotfix
{
	public class EmblemBackConfig: IConfig
	{
		protected string m_Name;

		protected int m_Diamond;

		protected int m_Item;

		protected int m_ItemNum;

		public string Name
		{
			get { Initialize(); return m_Name; }
			protected set { m_Name = value; }
		}

		public int Diamond
		{
			get { Initialize(); return m_Diamond; }
			protected set { m_Diamond = value; }
		}

		public int Item
		{
			get { Initialize(); return m_Item; }
			protected set { m_Item = value; }
		}

		public int ItemNum
		{
			get { Initialize(); return m_ItemNum; }
			protected set { m_ItemNum = value; }
		}

		public EmblemBackConfig()
		{
			m_HasBonus = false;
		}
		
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			Name = QueryString("Name");
			Diamond = QueryInt("Diamond");
			Item = QueryInt("Item");
			ItemNum = QueryInt("ItemNum");

			return base.Initialize();
		}
	}
}
