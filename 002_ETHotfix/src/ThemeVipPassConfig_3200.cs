/*
 * Defines the ThemeVipPassConfig_3200 row, the type that ThemeVipPassConfig_3200Category maps onto
 * the "Theme/ThemeVipPassConfig_3200" table. Its seventeen columns match those of
 * ThemeVipPassConfig one for one and load the same lazy way. The first getter call runs
 * Initialize, which fills every backing field through the protected setters and then returns
 * whatever base.Initialize returns.
 */
using ETModel;
namespace ETHotfix
{
	public class ThemeVipPassConfig_3200 : ThemeConfig
	{
		protected int m_Loops;
		
		/// <summary>
		/// Overrides the base property. The getter calls Initialize before every read, so callers
		/// need no separate load step.
		/// </summary>
		public override int Loops
		{
			get
			{
				this.Initialize();
				return m_Loops;
			}

			protected set
			{
				m_Loops = value;
			}
		}
		
		protected int m_No;
		
		public override int No
		{
			get
			{
				this.Initialize();
				return m_No;
			}

			protected set
			{
				m_No = value;
			}
		}
		
		protected string m_Name;
		
		public override string Name
		{
			get
			{
				this.Initialize();
				return m_Name;
			}

			protected set
			{
				m_Name = value;
			}
		}
		
		protected int m_Cond;
		
		public override int Cond
		{
			get
			{
				this.Initialize();
				return m_Cond;
			}

			protected set
			{
				m_Cond = value;
			}
		}
		
		protected string m_Product;
		
		public override string Product
		{
			get
			{
				this.Initialize();
				return m_Product;
			}

			protected set
			{
				m_Product = value;
			}
		}
		
		protected int m_Price;
		
		public override int Price
		{
			get
			{
				this.Initialize();
				return m_Price;
			}

			protected set
			{
				m_Price = value;
			}
		}
		
		protected string m_Icon;
		
		public override string Icon
		{
			get
			{
				this.Initialize();
				return m_Icon;
			}

			protected set
			{
				m_Icon = value;
			}
		}
		
		/// <summary>
		/// Five bonus pairs follow, and each id goes with the count of the same number. Initialize
		/// reads all five pairs with no check for unused slots.
		/// </summary>
		protected int m_BonusId1;
		
		public int BonusId1
		{
			get
			{
				this.Initialize();
				return m_BonusId1;
			}

			protected set
			{
				m_BonusId1 = value;
			}
		}
		
		protected int m_BonusNum1;
		
		public int BonusNum1
		{
			get
			{
				this.Initialize();
				return m_BonusNum1;
			}

			protected set
			{
				m_BonusNum1 = value;
			}
		}
		
		protected int m_BonusId2;
		
		public int BonusId2
		{
			get
			{
				this.Initialize();
				return m_BonusId2;
			}

			protected set
			{
				m_BonusId2 = value;
			}
		}
		
		protected int m_BonusNum2;
		
		public int BonusNum2
		{
			get
			{
				this.Initialize();
				return m_BonusNum2;
			}

			protected set
			{
				m_BonusNum2 = value;
			}
		}
		
		protected int m_BonusId3;
		
		public int BonusId3
		{
			get
			{
				this.Initialize();
				return m_BonusId3;
			}

			protected set
			{
				m_BonusId3 = value;
			}
		}
		
		protected int m_BonusNum3;
		
		public int BonusNum3
		{
			get
			{
				this.Initialize();
				return m_BonusNum3;
			}

			protected set
			{
				m_BonusNum3 = value;
			}
		}
		
		protected int m_BonusId4;
		
		public int BonusId4
		{
			get
			{
				this.Initialize();
				return m_BonusId4;
			}

			protected set
			{
				m_BonusId4 = value;
			}
		}
		
		protected int m_BonusNum4;
		
		public int BonusNum4
		{
			get
			{
				this.Initialize();
				return m_BonusNum4;
			}

			protected set
			{
				m_BonusNum4 = value;
			}
		}
		
		protected int m_BonusId5;
		
		public int BonusId5
		{
			get
			{
				this.Initialize();
				return m_BonusId5;
			}

			protected set
			{
				m_BonusId5 = value;
			}
		}
		
		protected int m_BonusNum5;
		
		public int BonusNum5
		{
			get
			{
				this.Initialize();
				return m_BonusNum5;
			}

			protected set
			{
				m_BonusNum5 = value;
			}
		}
		
		/// <summary>
		/// Rows of this type carry bonus columns, so the base flag is switched on at construction,
		/// before any column is read.
		/// </summary>
		public ThemeVipPassConfig_3200()
		{
			m_HasBonus = true;
		}
		
		public override bool Initialize()
		{
			// Returns false without touching the fields once the base flag m_Initialized is set.
			// This class only reads that flag.
			if (m_Initialized)
				return false;
			
			// Each string is the exact column header. No read here depends on another, and all of
			// them run before base.Initialize is called.
			Loops = this.QueryInt("Loops");
			No = this.QueryInt("No");
			Name = this.QueryString("Name");
			Cond = this.QueryInt("Cond");
			Product = this.QueryString("Product");
			Price = this.QueryInt("Price");
			Icon = this.QueryString("Icon");
			BonusId1 = this.QueryInt("BonusId1");
			BonusNum1 = this.QueryInt("BonusNum1");
			BonusId2 = this.QueryInt("BonusId2");
			BonusNum2 = this.QueryInt("BonusNum2");
			BonusId3 = this.QueryInt("BonusId3");
			BonusNum3 = this.QueryInt("BonusNum3");
			BonusId4 = this.QueryInt("BonusId4");
			BonusNum4 = this.QueryInt("BonusNum4");
			BonusId5 = this.QueryInt("BonusId5");
			BonusNum5 = this.QueryInt("BonusNum5");
			// The result of base.Initialize becomes this method's result, which every getter then
			// discards.
			return base.Initialize();
		}
	}
}
