/*
 * Holds one emblem cost row with lazily loaded columns. Each getter calls Initialize, which reads
 * Group, Name, Quality, Mat and two item id/count pairs once and then hands off to
 * base.Initialize. Group decides which cost group the row joins, and Mat is its key inside that
 * group.
 */
using ETModel;

namespace ETHotfix
{
	public partial class EmblemCostConfig : IConfig
	{
		protected int m_Group;
		protected string m_Name;
		protected int m_Quality;
		protected int m_Mat;
		/// <summary>
		/// These fixed properties cover only the first two cost slots. CostItems is built
		/// separately from the raw row and can hold more pairs.
		/// </summary>
		protected int m_ItemId1;
		protected int m_ItemNum1;
		protected int m_ItemId2;
		protected int m_ItemNum2;

		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public string Name { get { Initialize(); return m_Name; } protected set { m_Name = value; } }
		public int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public int Mat { get { Initialize(); return m_Mat; } protected set { m_Mat = value; } }
		public int ItemId1 { get { Initialize(); return m_ItemId1; } protected set { m_ItemId1 = value; } }
		public int ItemNum1 { get { Initialize(); return m_ItemNum1; } protected set { m_ItemNum1 = value; } }
		public int ItemId2 { get { Initialize(); return m_ItemId2; } protected set { m_ItemId2 = value; } }
		public int ItemNum2 { get { Initialize(); return m_ItemNum2; } protected set { m_ItemNum2 = value; } }

		public EmblemCostConfig()
		{
			this.m_HasBonus = false;
		}
		
		public override bool Initialize()
		{
			// Repeat calls return false without rereading any column.
			if (this.m_Initialized)
			{
				return false;
			}
			
			Group = QueryInt("Group");
			Name = QueryString("Name");
			Quality = QueryInt("Quality");
			Mat = QueryInt("Mat");
			ItemId1 = QueryInt("ItemId1");
			ItemNum1 = QueryInt("ItemNum1");
			ItemId2 = QueryInt("ItemId2");
			ItemNum2 = QueryInt("ItemNum2");
			return base.Initialize();
		}
	

	}
}
