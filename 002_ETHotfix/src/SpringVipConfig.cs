/*
 * Exposes one row of a spring VIP tier table as typed, read-only properties that fill themselves
 * on first access. Every getter calls Initialize before returning its backing field. Initialize
 * copies each named column into those fields through the inherited QueryInt and QueryString
 * helpers and the protected setters, then hands back the result of base.Initialize. The setters
 * write fields directly and never call Initialize, so the loading pass cannot recurse into itself.
 * The constructor marks the row as carrying bonus columns, which are held in five id/count pairs.
 */
using ETModel;

namespace ETHotfix
{
	public class SpringVipConfig : ThemeConfig
	{
		
		/// <summary>
		/// Backing fields are filled only by Initialize. Reading them directly before any getter or
		/// Initialize has run yields the type defaults, 0 or null.
		/// </summary>
		protected int m_Loops;
		
		protected int m_No;
		
		protected string m_Name;
		
		protected int m_Reset;
		
		protected int m_Cond;
		
		protected string m_Product;
		
		protected int m_Price;
		
		protected string m_Icon;
		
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
		
 		/// <summary>
 		/// The eight overriding properties satisfy members declared on ThemeConfig, so code holding
 		/// a ThemeConfig reference reaches these values. The BonusId/BonusNum properties further
 		/// down exist only on this class.
 		/// </summary>
 		public override int Loops
		  {
		      get
			  {
			  	  // Triggers the lazy load. The bool result is ignored because only the side
			  	  // effect of filling the fields matters here.
			  	  this.Initialize();
				  return m_Loops;
			  }
			  // The setter is protected, so only Initialize and subclasses can write. It stores
			  // straight into the field without touching the load state.
			  protected set
			  {
			  	  this.m_Loops = value;
			  }
		 }
 		public override int No
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_No;
			  }
			  protected set
			  {
			  	  this.m_No = value;
			  }
		 }
 		public override string Name
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Name;
			  }
			  protected set
			  {
			  	  this.m_Name = value;
			  }
		 }
 		public override int Reset
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Reset;
			  }
			  protected set
			  {
			  	  this.m_Reset = value;
			  }
		 }
 		public override int Cond
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Cond;
			  }
			  protected set
			  {
			  	  this.m_Cond = value;
			  }
		 }
 		public override string Product
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Product;
			  }
			  protected set
			  {
			  	  this.m_Product = value;
			  }
		 }
 		public override int Price
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Price;
			  }
			  protected set
			  {
			  	  this.m_Price = value;
			  }
		 }
 		public override string Icon
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Icon;
			  }
			  protected set
			  {
			  	  this.m_Icon = value;
			  }
		 }
 		/// <summary>
 		/// Bonus slots come in id/count pairs numbered 1 to 5. Each pair is read from the columns
 		/// with matching names, for example BonusId3 and BonusNum3.
 		/// </summary>
 		public int BonusId1
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusId1;
			  }
			  protected set
			  {
			  	  this.m_BonusId1 = value;
			  }
		 }
 		public int BonusNum1
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusNum1;
			  }
			  protected set
			  {
			  	  this.m_BonusNum1 = value;
			  }
		 }
 		public int BonusId2
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusId2;
			  }
			  protected set
			  {
			  	  this.m_BonusId2 = value;
			  }
		 }
 		public int BonusNum2
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusNum2;
			  }
			  protected set
			  {
			  	  this.m_BonusNum2 = value;
			  }
		 }
 		public int BonusId3
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusId3;
			  }
			  protected set
			  {
			  	  this.m_BonusId3 = value;
			  }
		 }
 		public int BonusNum3
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusNum3;
			  }
			  protected set
			  {
			  	  this.m_BonusNum3 = value;
			  }
		 }
 		public int BonusId4
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusId4;
			  }
			  protected set
			  {
			  	  this.m_BonusId4 = value;
			  }
		 }
 		public int BonusNum4
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusNum4;
			  }
			  protected set
			  {
			  	  this.m_BonusNum4 = value;
			  }
		 }
 		public int BonusId5
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusId5;
			  }
			  protected set
			  {
			  	  this.m_BonusId5 = value;
			  }
		 }
 		public int BonusNum5
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusNum5;
			  }
			  protected set
			  {
			  	  this.m_BonusNum5 = value;
			  }
		 }

		 /// <summary>
		 /// The same inherited flag is false in StoryConfig and ThemeBossConfig, which have no
		 /// bonus pairs.
		 /// </summary>
		 public SpringVipConfig()
		 {
		 	this.m_HasBonus = true;
		 }

		/// <summary>
        /// 初始化
        /// </summary>
		public override bool Initialize()
		{
			// Once m_Initialized is true, every later call returns false at once without
			// re-reading columns. This method does not set the flag itself.
			if (m_Initialized)
			{
				return false;
			}
   			    // Each key string decides which column is read. Renaming a property leaves the
   			    // lookup unchanged, but editing a key string changes the source column.
   			    this.Loops = base.QueryInt("Loops");
   			    this.No = base.QueryInt("No");
   			    // Name, Product and Icon use QueryString. The other fifteen columns use QueryInt.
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
   			// Runs only after all eighteen assignments, so on a first call the caller gets the
   			// base's result with every field already populated.
   			return base.Initialize();
   		}

	}
}
