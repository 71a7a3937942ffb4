/*
 * Holds per-chapter hero setups: a unit id with level, quality, awakening and holy item level, a
 * cost for a win, and integer lists for unlock levels, reward ids and reward counts. The category
 * points at a file with no folder prefix and sets Instance after EndInit. As in the other rows,
 * reading any property runs Initialize, which loads every column once.
 */
using ETModel;

#pragma warning disable CS1591

namespace ETHotfix
{
    [Config(-1073741568)]
    public class HeroPoetryChapterConfigCategory : ACategory<HeroPoetryChapterConfig>
    {
		public static HeroPoetryChapterConfigCategory Instance;

		public override System.Type ConfigType { get{ return typeof(HeroPoetryChapterConfig); } }

		/// <summary>
		/// Unlike the Theme tables, this path has no folder prefix.
		/// </summary>
		public override string ConfigFile { get{ return "HeroPoetryChapterConfig"; } }
	
		public override void EndInit()
		{
		    base.EndInit();
			Instance = this;
		}
    }

    public class HeroPoetryChapterConfig: IConfig
    {
		
		#region Fields
				
		/// <summary>
		/// 英雄ID
		/// </summary>
		protected int m_UnitId;
				
		/// <summary>
		/// 等级
		/// </summary>
		protected int m_Level;
				
		/// <summary>
		/// 品质
		/// </summary>
		protected int m_Quality;
				
		/// <summary>
		/// 觉醒等级
		/// </summary>
		protected int m_Awaken;
				
		/// <summary>
		/// 圣物等级
		/// </summary>
		protected int m_holyItem;
				
		/// <summary>
		/// 胜利消耗
		/// </summary>
		protected int m_Cost;
				
		protected int[] m_UnlockLevel;
				
		protected int[] m_RewardIds;
				
		/// <summary>
		/// Read as an array separate from m_RewardIds; the two are parsed independently, so pairing
		/// an id with its count by index relies on the data keeping both lists the same length.
		/// </summary>
		protected int[] m_RewardNums;
		
		#endregion

		#region Properties
		
		/// <summary>
		/// 英雄ID
		/// </summary>
		public int UnitId { get{ Initialize(); return m_UnitId; } protected set{ m_UnitId = value; } }
				
		/// <summary>
		/// 等级
		/// </summary>
		public int Level { get{ Initialize(); return m_Level; } protected set{ m_Level = value; } }
				
		/// <summary>
		/// 品质
		/// </summary>
		public int Quality { get{ Initialize(); return m_Quality; } protected set{ m_Quality = value; } }
				
		/// <summary>
		/// 觉醒等级
		/// </summary>
		public int Awaken { get{ Initialize(); return m_Awaken; } protected set{ m_Awaken = value; } }
				
		/// <summary>
		/// 圣物等级
		/// </summary>
		public int holyItem { get{ Initialize(); return m_holyItem; } protected set{ m_holyItem = value; } }
				
		/// <summary>
		/// 胜利消耗
		/// </summary>
		public int Cost { get{ Initialize(); return m_Cost; } protected set{ m_Cost = value; } }
				
		public int[] UnlockLevel { get{ Initialize(); return m_UnlockLevel; } protected set{ m_UnlockLevel = value; } }
				
		public int[] RewardIds { get{ Initialize(); return m_RewardIds; } protected set{ m_RewardIds = value; } }
				
		public int[] RewardNums { get{ Initialize(); return m_RewardNums; } protected set{ m_RewardNums = value; } }
		
		#endregion
    	
    	public HeroPoetryChapterConfig()
    	{
			m_HasBonus = false;
		}
		
		public override bool Initialize()
		{
			if(m_Initialized)
				return false;

			UnitId = QueryInt("UnitId");
			Level = QueryInt("Level");
			Quality = QueryInt("Quality");
			Awaken = QueryInt("Awaken");
			// The key passed is holyItem with a lower-case h, the same spelling as the property.
			holyItem = QueryInt("holyItem");
			Cost = QueryInt("Cost");
			// The three list columns go through QueryIntArrayS and become int arrays.
			UnlockLevel = QueryIntArrayS("UnlockLevel");
			RewardIds = QueryIntArrayS("RewardIds");
			RewardNums = QueryIntArrayS("RewardNums");
			
			return base.Initialize();
		}
    }
}
