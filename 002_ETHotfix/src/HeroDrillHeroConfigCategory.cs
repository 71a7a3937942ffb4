/*
 * Maps the drill hero table file to rows of group, hero id, sort value and one bonus item with its
 * count. The loaded table is published as the static Instance once EndInit finishes. Rows read
 * their columns lazily on the first property access, and the constructor marks them as carrying a
 * bonus.
 */
using ETModel;

#pragma warning disable CS1591

namespace ETHotfix
{
    [Config(-1073741568)]
    public class HeroDrillHeroConfigCategory : ACategory<HeroDrillHeroConfig>
    {
		public static HeroDrillHeroConfigCategory Instance;

		public override System.Type ConfigType { get{ return typeof(HeroDrillHeroConfig); } }

		public override string ConfigFile { get{ return "Theme/HeroDrillHeroConfig"; } }
	
		public override void EndInit()
		{
		    base.EndInit();
			Instance = this;
		}
    }

    public class HeroDrillHeroConfig: IConfig
    {
		
		#region Fields
				
		/// <summary>
		/// 组号
		/// </summary>
		protected int m_Group;
				
		protected int m_HeroId;
				
		protected int m_Sort;
				
		/// <summary>
		/// 物品1 id
		/// </summary>
		protected int m_BonusId1;
				
		/// <summary>
		/// 物品1 数量
		/// </summary>
		protected int m_BonusNum1;
		
		#endregion

		#region Properties
		
		/// <summary>
		/// 组号
		/// </summary>
		public int Group { get{ Initialize(); return m_Group; } protected set{ m_Group = value; } }
				
		public int HeroId { get{ Initialize(); return m_HeroId; } protected set{ m_HeroId = value; } }
				
		public int Sort { get{ Initialize(); return m_Sort; } protected set{ m_Sort = value; } }
				
		/// <summary>
		/// 物品1 id
		/// </summary>
		public int BonusId1 { get{ Initialize(); return m_BonusId1; } protected set{ m_BonusId1 = value; } }
				
		/// <summary>
		/// 物品1 数量
		/// </summary>
		public int BonusNum1 { get{ Initialize(); return m_BonusNum1; } protected set{ m_BonusNum1 = value; } }
		
		#endregion
    	
    	public HeroDrillHeroConfig()
    	{
			// m_HasBonus is set to true here, unlike the activity rows; the reward of a row is its
			// single BonusId1 and BonusNum1 pair.
			m_HasBonus = true;
		}
		
		public override bool Initialize()
		{
			// Once m_Initialized is true the method returns false without querying, so getters
			// that call it on every read do not re-read the columns.
			if(m_Initialized)
				return false;

			Group = QueryInt("Group");
			HeroId = QueryInt("HeroId");
			Sort = QueryInt("Sort");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			
			return base.Initialize();
		}
    }
}
