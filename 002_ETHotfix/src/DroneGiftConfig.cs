/*
 * Holds one gift-activity entry as typed values that are loaded lazily. Every getter calls
 * Initialize before returning its backing field, so the first read of any property fills all
 * fields at once through the Query helpers. Later calls stop at the m_Initialized check. The
 * eleven override properties can be reached through ActivityConfig; the five BonusIdN/BonusNumN
 * pairs exist only on this type.
 */
using ETModel;

namespace ETHotfix
{
	public class DroneGiftConfig: ActivityConfig
	{
		protected int m_No;

		protected string m_Name;

		protected int m_Sort;

		protected int m_Reset;

		protected int m_Cond;

		protected string m_Product;

		protected int m_Price;

		protected string m_VipCheck;

		protected int m_VipCond;

		protected int m_VipPrice;

		protected string m_Icon;

		/// <summary>
		/// BonusId1 pairs with BonusNum1, and so on up to 5; each field is read from the column
		/// whose name matches it.
		/// </summary>
		protected int m_BonusId1;

		protected int m_BonusNum1;

		protected int m_BonusId2;

		protected int m_BonusNum2;

		protected int m_BonusId3;

		protected int m_BonusNum3;

		protected int m_BonusId4;

		protected int m_BonusNum4;

		protected int m_BonusId5;

		protected int m_BonusNum5;

		public override int No
		{
			// The getter forces the lazy load before it reads the field. It ignores the bool that
			// Initialize returns, so it returns the field whether or not this call did the
			// loading.
			get { Initialize(); return m_No; }
			protected set { m_No = value; }
		}

		public override string Name
		{
			get { Initialize(); return m_Name; }
			protected set { m_Name = value; }
		}

		public override int Sort
		{
			get { Initialize(); return m_Sort; }
			protected set { m_Sort = value; }
		}

		public override int Reset
		{
			get { Initialize(); return m_Reset; }
			protected set { m_Reset = value; }
		}

		public override int Cond
		{
			get { Initialize(); return m_Cond; }
			protected set { m_Cond = value; }
		}

		public override string Product
		{
			get { Initialize(); return m_Product; }
			protected set { m_Product = value; }
		}

		public override int Price
		{
			get { Initialize(); return m_Price; }
			protected set { m_Price = value; }
		}

		public override string VipCheck
		{
			get { Initialize(); return m_VipCheck; }
			protected set { m_VipCheck = value; }
		}

		public override int VipCond
		{
			get { Initialize(); return m_VipCond; }
			protected set { m_VipCond = value; }
		}

		public override int VipPrice
		{
			get { Initialize(); return m_VipPrice; }
			protected set { m_VipPrice = value; }
		}

		public override string Icon
		{
			get { Initialize(); return m_Icon; }
			protected set { m_Icon = value; }
		}

		/// <summary>
		/// This property has no override, so code holding only an ActivityConfig reference cannot
		/// see it without a cast.
		/// </summary>
		public int BonusId1
		{
			get { Initialize(); return m_BonusId1; }
			protected set { m_BonusId1 = value; }
		}

		public int BonusNum1
		{
			get { Initialize(); return m_BonusNum1; }
			protected set { m_BonusNum1 = value; }
		}

		public int BonusId2
		{
			get { Initialize(); return m_BonusId2; }
			protected set { m_BonusId2 = value; }
		}

		public int BonusNum2
		{
			get { Initialize(); return m_BonusNum2; }
			protected set { m_BonusNum2 = value; }
		}

		public int BonusId3
		{
			get { Initialize(); return m_BonusId3; }
			protected set { m_BonusId3 = value; }
		}

		public int BonusNum3
		{
			get { Initialize(); return m_BonusNum3; }
			protected set { m_BonusNum3 = value; }
		}

		public int BonusId4
		{
			get { Initialize(); return m_BonusId4; }
			protected set { m_BonusId4 = value; }
		}

		public int BonusNum4
		{
			get { Initialize(); return m_BonusNum4; }
			protected set { m_BonusNum4 = value; }
		}

		public int BonusId5
		{
			get { Initialize(); return m_BonusId5; }
			protected set { m_BonusId5 = value; }
		}

		public int BonusNum5
		{
			get { Initialize(); return m_BonusNum5; }
			protected set { m_BonusNum5 = value; }
		}

		public DroneGiftConfig()
		{
			// The flag is set here, before any getter can run Initialize, so it is already in
			// place when base.Initialize is reached.
			m_HasBonus = true;
		}
		
		public override bool Initialize()
		{
			// Once m_Initialized is set, this returns false and leaves the fields alone, which
			// keeps each getter from reading the entry again.
			if (m_Initialized)
			{
				return false;
			}
			// Only the protected setters are used here, and they write the fields directly. A
			// getter called in this block would re-enter Initialize before this run reaches
			// base.Initialize.
			No = QueryInt("No");
			Name = QueryString("Name");
			Sort = QueryInt("Sort");
			Reset = QueryInt("Reset");
			Cond = QueryInt("Cond");
			Product = QueryString("Product");
			Price = QueryInt("Price");
			VipCheck = QueryString("VipCheck");
			VipCond = QueryInt("VipCond");
			VipPrice = QueryInt("VipPrice");
			Icon = QueryString("Icon");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			BonusId4 = QueryInt("BonusId4");
			BonusNum4 = QueryInt("BonusNum4");
			BonusId5 = QueryInt("BonusId5");
			BonusNum5 = QueryInt("BonusNum5");

			// The base call runs last, after every field is filled, and its result becomes this
			// method's result.
			return base.Initialize();
		}
	}
}
