using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Legion bargain gift row: the legion level it is drawn for and its weight there, the price
	/// it starts at, the price bargaining can't go below, and its rewards (BonusId/BonusNum
	/// columns).
	/// </summary>
	public class LegionBargainConfig : IConfig
	{
		protected int m_Level;
		protected int m_Weight;
		protected int m_Price;
		protected int m_LimitedPrice;

		public int Level
		{
			get { Initialize(); return m_Level; }
			protected set { m_Level = value; }
		}

		public int Weight
		{
			get { Initialize(); return m_Weight; }
			protected set { m_Weight = value; }
		}

		public int Price
		{
			get { Initialize(); return m_Price; }
			protected set { m_Price = value; }
		}

		public int LimitedPrice
		{
			get { Initialize(); return m_LimitedPrice; }
			protected set { m_LimitedPrice = value; }
		}

		public LegionBargainConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized) { return false; }

			Level = QueryInt("Level");
			Weight = QueryInt("Weight");
			Price = QueryInt("Price");
			LimitedPrice = QueryInt("LimitedPrice");
			return base.Initialize();
		}
	}
}
