/*
 * Holds one zone dan shop row: purchase limit, sale count, quality, cost item and amount, one
 * bonus of a typed item, and a self-purchase flag. Each getter calls Initialize before returning
 * its field. The first read of any property therefore loads the whole row from named columns, and
 * later reads return the stored values.
 */
using ETModel;

namespace ETHotfix
{
	public class ZoneDanShopConfig : PlayShopConfig
	{
        #region 属性
		protected int m_Limit;

		protected int m_SaleCount;

		protected int m_Quality;

		protected int m_CostItem;

		protected int m_CostCount;

		protected ItemType m_BonusType1;

		protected int m_BonusNum1;

		protected int m_BonusId1;

		protected bool m_IsSelfPurchase;

        #endregion

		/// <summary>
		/// Limit
		/// </summary>
		public override int Limit 
		{ 
			get 
			{
				Initialize();
				return m_Limit;
			}
			protected set => m_Limit = value; 
		} 
		
		/// <summary>
		/// SaleCount
		/// </summary>
		public override int SaleCount 
		{ 
			get 
			{
				Initialize();
				return m_SaleCount;
			}
			protected set => m_SaleCount = value; 
		} 
		
		/// <summary>
		/// Quality
		/// </summary>
		public override int Quality 
		{ 
			get 
			{
				Initialize();
				return m_Quality;
			}
			protected set => m_Quality = value; 
		} 
		
		/// <summary>
		/// CostItem
		/// </summary>
		public override int CostItem 
		{ 
			get 
			{
				Initialize();
				return m_CostItem;
			}
			protected set => m_CostItem = value; 
		} 
		
		/// <summary>
		/// CostCount
		/// </summary>
		public override int CostCount 
		{ 
			get 
			{
				Initialize();
				return m_CostCount;
			}
			protected set => m_CostCount = value; 
		} 
		
		/// <summary>
		/// BonusType1
		/// </summary>
		public ItemType BonusType1 
		{ 
			get 
			{
				Initialize();
				return m_BonusType1;
			}
			protected set => m_BonusType1 = value; 
		} 
		
		/// <summary>
		/// BonusNum1
		/// </summary>
		public int BonusNum1 
		{ 
			get 
			{
				Initialize();
				return m_BonusNum1;
			}
			protected set => m_BonusNum1 = value; 
		} 
		
		/// <summary>
		/// BonusId1
		/// </summary>
		public int BonusId1 
		{ 
			get 
			{
				Initialize();
				return m_BonusId1;
			}
			protected set => m_BonusId1 = value; 
		} 
		
		/// <summary>
		/// IsSelfPurchase
		/// </summary>
		public bool IsSelfPurchase 
		{ 
			get 
			{
				Initialize();
				return m_IsSelfPurchase;
			}
			protected set => m_IsSelfPurchase = value; 
		} 
		
		public ZoneDanShopConfig()
		{
			// Sets the base class flag m_HasBonus to true for this row type.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// Once m_Initialized is true, this returns false and loads nothing again.
			if (m_Initialized) return false;
			// Values go through the setters, which only store them. A getter here would re-enter
			// Initialize before the row is loaded.
			Limit = QueryInt("Limit");
			SaleCount = QueryInt("SaleCount");
			Quality = QueryInt("Quality");
			CostItem = QueryInt("CostItem");
			CostCount = QueryInt("CostCount");
			// BonusType1 is parsed into the ItemType enum with QueryEnum, and IsSelfPurchase is
			// read with QueryBoolean. Every other column is read with QueryInt.
			BonusType1 = QueryEnum<ItemType>("BonusType1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId1 = QueryInt("BonusId1");
			IsSelfPurchase = QueryBoolean("IsSelfPurchase");
			// On the first load, the return value comes from the base Initialize.
			return base.Initialize();
		}
    }

}
