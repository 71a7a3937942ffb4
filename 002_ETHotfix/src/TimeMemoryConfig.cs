/*
 * Describes a themed table row whose fields are filled lazily. Each public getter first calls
 * Initialize. On its first pass, Initialize copies eight overridden ThemeConfig columns and five
 * BonusId/BonusNum pairs out of the row through the base Query helpers, then returns
 * base.Initialize's result. Setters are protected and write the backing field directly, so
 * assigning through them never re-enters Initialize. No category class is defined in this file.
 */
using ETModel;

namespace  ETHotfix
{

	public class TimeMemoryConfig : ThemeConfig
	{
		/// <summary>
		/// Subclasses that read the m_ fields directly see 0 or null until Initialize has run; the
		/// getters avoid that by calling it first.
		/// </summary>
		protected int m_Loops;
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
		
		protected int m_Reset;
		public override int Reset
		{
			get
			{
				this.Initialize();
				return m_Reset;
			}
			protected set
			{
				m_Reset = value;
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
		/// The bonus columns pair up by index: BonusIdN goes with BonusNumN for N from 1 to 5, so
		/// BonusId3 is counted by BonusNum3.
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
		
		public TimeMemoryConfig()
		{
			// The inherited m_HasBonus flag is fixed to true here for every instance rather than
			// read from the row.
			m_HasBonus = true;
		}
		
		/// <summary>
		/// Once m_Initialized is set, this returns false straight away, so repeated getter calls
		/// cost one flag check. Otherwise it fills all 18 fields and returns base.Initialize's
		/// result. This method never sets m_Initialized itself, so whether later calls skip the
		/// work depends on the base call.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			// Column names are literal strings matching the property names, so renaming a column
			// means editing both. Reading any getter inside this block would call back into
			// Initialize before the flag is set.
			this.Loops = base.QueryInt("Loops");
			this.No = base.QueryInt("No");
			this.Name = base.QueryString("Name");
			this.Reset = base.QueryInt("Reset");
			this.Cond = base.QueryInt("Cond");
			this.Product = base.QueryString("Product");
			this.Price = base.QueryInt("Price");
			this.Icon = base.QueryString("Icon");
			this.BonusId1 = base.QueryInt("BonusId1");
			this.BonusNum1 = base.QueryInt("BonusNum1");
			this.BonusId2 = base.QueryInt("BonusId2");
			this.BonusNum2 = base.QueryInt("BonusNum2");
			this.BonusId3 = base.QueryInt("BonusId3");
			this.BonusNum3 = base.QueryInt("BonusNum3");
			this.BonusId4 = base.QueryInt("BonusId4");
			this.BonusNum4 = base.QueryInt("BonusNum4");
			this.BonusId5 = base.QueryInt("BonusId5");
			this.BonusNum5 = base.QueryInt("BonusNum5");
			return base.Initialize();
		}
	}
}
