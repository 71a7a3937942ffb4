/*
 * Holds one destiny arena monthly shop row: purchase limit, sale count, quality, cost item and
 * amount, one bonus id and count, and a sort key. Each getter calls Initialize before returning
 * its field. The first read of any property therefore loads all eight columns through QueryInt,
 * and later reads return the stored values.
 */
using ETModel;

namespace ETHotfix
{
	public class ZoneDestinyArenaMonthShopConfig : PlayShopConfig
	{
        #region 属性
		protected int m_Limit;

		protected int m_SaleCount;

		protected int m_Quality;

		protected int m_CostItem;

		protected int m_CostCount;

		protected int m_BonusId1;

		protected int m_BonusNum1;

		protected int m_Sort;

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
		/// Sort
		/// </summary>
		public override int Sort 
		{ 
			get 
			{
				Initialize();
				return m_Sort;
			}
			protected set => m_Sort = value; 
		} 
		
		public ZoneDestinyArenaMonthShopConfig()
		{
			// Sets the base class flag m_HasBonus to true for this row type.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// Repeat calls return false without reading the columns again.
			if (m_Initialized) return false;
			// Every column here is read as an integer through the store-only setters. Using a
			// getter instead would re-enter Initialize mid-load.
			Limit = QueryInt("Limit");
			SaleCount = QueryInt("SaleCount");
			Quality = QueryInt("Quality");
			CostItem = QueryInt("CostItem");
			CostCount = QueryInt("CostCount");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			Sort = QueryInt("Sort");
			// The first load returns the base Initialize result.
			return base.Initialize();
		}
    }

}
