using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One daily charge shop row: a good (BonusId1) sold for Price of CostItem. Columns named from
	/// the callers.
	/// </summary>
	public class ActivityDailyChargeShopConfig : ActivityConfig
	{
		protected int m_BonusId1;
		protected int m_Price;
		protected int m_CostItem;

		public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
		public override int Price { get { Initialize(); return m_Price; } protected set { m_Price = value; } }
		public override int CostItem { get { Initialize(); return m_CostItem; } protected set { m_CostItem = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			BonusId1 = QueryInt("BonusId1");
			Price = QueryInt("Price");
			CostItem = QueryInt("CostItem");
			return base.Initialize();
		}
	}
}
