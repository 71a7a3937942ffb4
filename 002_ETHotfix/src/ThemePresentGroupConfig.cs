/*
 * Holds one row of the theme present group table. Each getter calls Initialize, which reads Group,
 * ItemId and Num from the row and returns false on later calls once m_Initialized is set.
 */
using ETModel;

namespace ETHotfix
{
	public class ThemePresentGroupConfig: IConfig
	{
		protected int m_Group;
		public int Group
		{
			get
			{
				Initialize();
				return this.m_Group;
			}
			protected set
			{
			    m_Group = value;
			}
		}
		
		protected int m_ItemId;
		public int ItemId
		{
			get
			{
				Initialize();
				return this.m_ItemId;
			}
			protected set
			{
			    m_ItemId = value;
			}
		}
		
		protected int m_Num;
		public int Num
		{
			get
			{
				Initialize();
				return this.m_Num;
			}
			protected set
			{
			    m_Num = value;
			}
		}
		
		public ThemePresentGroupConfig()
		{
		    m_HasBonus = false;
		}

		public override bool Initialize()
		{
			if(m_Initialized)
			{
				return false;
			}

			Group = QueryInt("Group");
			ItemId = QueryInt("ItemId");
			Num = QueryInt("Num");

			return base.Initialize();
		}
	}
}
