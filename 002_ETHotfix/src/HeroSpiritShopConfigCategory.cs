/*
 * Lists the goods of a hero spirit shop, building on PlayShopConfigCategory and PlayShopConfig.
 * Each row holds a purchase limit, sale count, a mandatory unlock type and amount, quality, the
 * item and count spent to buy, one bonus item with its count, a sort value and whether the player
 * may buy it directly. Overridden properties implement members of the shop base class, while
 * MLockType, MLockValue, the bonus pair and IsSelfPurchase are added here. Initialize loads every
 * column on the first property read.
 */
using ETModel;

#pragma warning disable CS1591

namespace ETHotfix
{
    [Config(-1073741568)]
    public class HeroSpiritShopConfigCategory : PlayShopConfigCategory
    {
		public static HeroSpiritShopConfigCategory Instance;

		public override System.Type ConfigType { get{ return typeof(HeroSpiritShopConfig); } }

		/// <summary>
		/// Read from the Shop folder.
		/// </summary>
		public override string ConfigFile { get{ return "Shop/HeroSpiritShopConfig"; } }
	
		public override void EndInit()
		{
		    base.EndInit();
			Instance = this;
		}
    }

    public class HeroSpiritShopConfig: PlayShopConfig
    {
		
		#region Fields
				
		/// <summary>
		/// 购买限制（没限制购买次数可任意填写数字）
		/// </summary>
		protected int m_Limit;
				
		/// <summary>
		/// 正式售价
		/// </summary>
		protected int m_SaleCount;
				
		/// <summary>
		/// 必要的解锁条件
		/// </summary>
		protected int m_MLockType;
				
		/// <summary>
		/// 必要的解锁条件数量
		/// </summary>
		protected int m_MLockValue;
				
		/// <summary>
		/// 品质
		/// </summary>
		protected int m_Quality;
				
		/// <summary>
		/// 购买消耗项ID
		/// </summary>
		protected int m_CostItem;
				
		/// <summary>
		/// 购买消耗项数量
		/// </summary>
		protected int m_CostCount;
				
		/// <summary>
		/// The single reward of a shop entry: the item id in m_BonusId1 and its amount in
		/// m_BonusNum1.
		/// </summary>
		protected int m_BonusId1;
				
		protected int m_BonusNum1;
				
		/// <summary>
		/// 排序
		/// </summary>
		protected int m_Sort;
				
		/// <summary>
		/// 是否可自行购买
		/// </summary>
		protected bool m_IsSelfPurchase;
		
		#endregion

		#region Properties
		
		/// <summary>
		/// 购买限制（没限制购买次数可任意填写数字）
		/// </summary>
		public override int Limit { get{ Initialize(); return m_Limit; } protected set{ m_Limit = value; } }
				
		/// <summary>
		/// 正式售价
		/// </summary>
		public override int SaleCount { get{ Initialize(); return m_SaleCount; } protected set{ m_SaleCount = value; } }
				
		/// <summary>
		/// 必要的解锁条件
		/// </summary>
		public int MLockType { get{ Initialize(); return m_MLockType; } protected set{ m_MLockType = value; } }
				
		/// <summary>
		/// 必要的解锁条件数量
		/// </summary>
		public int MLockValue { get{ Initialize(); return m_MLockValue; } protected set{ m_MLockValue = value; } }
				
		/// <summary>
		/// 品质
		/// </summary>
		public override int Quality { get{ Initialize(); return m_Quality; } protected set{ m_Quality = value; } }
				
		/// <summary>
		/// 购买消耗项ID
		/// </summary>
		public override int CostItem { get{ Initialize(); return m_CostItem; } protected set{ m_CostItem = value; } }
				
		/// <summary>
		/// 购买消耗项数量
		/// </summary>
		public override int CostCount { get{ Initialize(); return m_CostCount; } protected set{ m_CostCount = value; } }
				
		public int BonusId1 { get{ Initialize(); return m_BonusId1; } protected set{ m_BonusId1 = value; } }
				
		public int BonusNum1 { get{ Initialize(); return m_BonusNum1; } protected set{ m_BonusNum1 = value; } }
				
		/// <summary>
		/// 排序
		/// </summary>
		public override int Sort { get{ Initialize(); return m_Sort; } protected set{ m_Sort = value; } }
				
		/// <summary>
		/// 是否可自行购买
		/// </summary>
		public bool IsSelfPurchase { get{ Initialize(); return m_IsSelfPurchase; } protected set{ m_IsSelfPurchase = value; } }
		
		#endregion
    	
    	public HeroSpiritShopConfig()
    	{
			// m_HasBonus is true, since each row holds the BonusId1 and BonusNum1 pair.
			m_HasBonus = true;
		}
		
		public override bool Initialize()
		{
			// After m_Initialized is set, this returns false at once, which keeps the getters'
			// repeated calls cheap.
			if(m_Initialized)
				return false;

			Limit = QueryInt("Limit");
			SaleCount = QueryInt("SaleCount");
			// MLockType and MLockValue are read as a pair of plain integers; this class does not
			// check them against anything.
			MLockType = QueryInt("MLockType");
			MLockValue = QueryInt("MLockValue");
			Quality = QueryInt("Quality");
			CostItem = QueryInt("CostItem");
			CostCount = QueryInt("CostCount");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			Sort = QueryInt("Sort");
			// IsSelfPurchase is the only boolean column here and goes through QueryBoolean.
			IsSelfPurchase = QueryBoolean("IsSelfPurchase");
			
			// The first, loading call returns whatever base.Initialize returns.
			return base.Initialize();
		}
    }
}
