using ETModel;

#pragma warning disable CS1591

namespace ETHotfix
{
    /// <summary>
    /// Same attribute argument as the other categories in this set.
    /// </summary>
    [Config(-1073741568)]
    public class HolyVaultAchieveConfigCategory : ACategory<HolyVaultAchieveConfig>
    {
		/// <summary>
		/// Null until EndInit has run.
		/// </summary>
		public static HolyVaultAchieveConfigCategory Instance;

		public override System.Type ConfigType { get{ return typeof(HolyVaultAchieveConfig); } }

		public override string ConfigFile { get{ return "HolyVault/HolyVaultAchieveConfig"; } }
	
		/// <summary>
		/// Instance is published only after base.EndInit has completed.
		/// </summary>
		public override void EndInit()
		{
		    base.EndInit();
			Instance = this;
		}
    }

    /// <summary>
    /// Achievement reward row with three item id and count pairs.
    /// </summary>
    public class HolyVaultAchieveConfig: IConfig
    {
		
		#region Fields
				
		/// <summary>
		/// 物品1 ID
		/// </summary>
		protected int m_BonusId1;
				
		/// <summary>
		/// 物品1 数量
		/// </summary>
		protected int m_BonusNum1;
				
		/// <summary>
		/// 物品2 ID
		/// </summary>
		protected int m_BonusId2;
				
		/// <summary>
		/// 物品2 数量
		/// </summary>
		protected int m_BonusNum2;
				
		/// <summary>
		/// 物品3 ID
		/// </summary>
		protected int m_BonusId3;
				
		/// <summary>
		/// 物品3 数量
		/// </summary>
		protected int m_BonusNum3;
		
		#endregion

		#region Properties
		
		/// <summary>
		/// 物品1 ID
		/// </summary>
		public int BonusId1 { get{ Initialize(); return m_BonusId1; } protected set{ m_BonusId1 = value; } }
				
		/// <summary>
		/// 物品1 数量
		/// </summary>
		public int BonusNum1 { get{ Initialize(); return m_BonusNum1; } protected set{ m_BonusNum1 = value; } }
				
		/// <summary>
		/// 物品2 ID
		/// </summary>
		public int BonusId2 { get{ Initialize(); return m_BonusId2; } protected set{ m_BonusId2 = value; } }
				
		/// <summary>
		/// 物品2 数量
		/// </summary>
		public int BonusNum2 { get{ Initialize(); return m_BonusNum2; } protected set{ m_BonusNum2 = value; } }
				
		/// <summary>
		/// 物品3 ID
		/// </summary>
		public int BonusId3 { get{ Initialize(); return m_BonusId3; } protected set{ m_BonusId3 = value; } }
				
		/// <summary>
		/// 物品3 数量
		/// </summary>
		public int BonusNum3 { get{ Initialize(); return m_BonusNum3; } protected set{ m_BonusNum3 = value; } }
		
		#endregion
    	
    	public HolyVaultAchieveConfig()
    	{
			// The three bonus pairs make this a bonus-bearing row.
			m_HasBonus = true;
		}
		
		/// <summary>
		/// Loads all six columns on first access; later calls return false.
		/// </summary>
		public override bool Initialize()
		{
			if(m_Initialized)
				return false;

			// Each id is read before its count, so the slots stay paired 1 to 3.
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			
			return base.Initialize();
		}
    }
}
