/*
 * Defines wish-draw theme configuration types in pairs. Each category class, registered through
 * ConfigAttribute, names its row type and a resource path under Theme/. Each row class derives
 * from ThemeConfig and fills its properties lazily. Every row getter calls Initialize first, and
 * Initialize reads each column by name through the inherited QueryInt, QueryString and
 * QueryBoolean helpers, stores it through a protected setter, and then defers to
 * ThemeConfig.Initialize. The inherited m_Initialized flag decides whether a getter loads again,
 * and every row constructor sets the inherited m_HasBonus to true. The row types differ only in
 * suffix, except ThemeWishDrawConfig_140, which has no SuperValue column.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One row of the 1170 wish-draw theme table. Callers never need to load it explicitly, because
	/// the first read of any property pulls every column at once.
	/// </summary>
	public class ThemeWishDrawConfig_1170 : ThemeConfig
	{
		/// <summary>
		/// Backing field for Loops. It holds the type default until Initialize has run, and only
		/// Initialize writes it.
		/// </summary>
		protected int m_Loops;
		public override int Loops 
		{
			// Calls Initialize before returning the field, so a first read triggers the full
			// column load. Once m_Initialized is true, Initialize returns at its guard and this is
			// a plain field read.
			get
			{
				Initialize();
				return this.m_Loops;
			}
			// The setter is protected so that only Initialize and subclasses can change the value.
			// Initialize writes through setters rather than getters, so loading does not re-enter
			// Initialize.
			protected set
			{
				this.m_Loops = value;
			}
		}
		protected int m_No;
		public override int No 
		{
			get
			{
				Initialize();
				return this.m_No;
			}
			protected set
			{
				this.m_No = value;
			}
		}
		protected string m_Name;
		public override string Name 
		{
			get
			{
				Initialize();
				return this.m_Name;
			}
			protected set
			{
				this.m_Name = value;
			}
		}
		protected int m_Reset;
		public override int Reset 
		{
			get
			{
				Initialize();
				return this.m_Reset;
			}
			protected set
			{
				this.m_Reset = value;
			}
		}
		protected int m_Cond;
		public override int Cond 
		{
			get
			{
				Initialize();
				return this.m_Cond;
			}
			protected set
			{
				this.m_Cond = value;
			}
		}
		protected string m_Product;
		public override string Product 
		{
			get
			{
				Initialize();
				return this.m_Product;
			}
			protected set
			{
				this.m_Product = value;
			}
		}
		protected int m_Price;
		public override int Price 
		{
			get
			{
				Initialize();
				return this.m_Price;
			}
			protected set
			{
				this.m_Price = value;
			}
		}
		protected string m_Icon;
		public override string Icon 
		{
			get
			{
				Initialize();
				return this.m_Icon;
			}
			protected set
			{
				this.m_Icon = value;
			}
		}
		/// <summary>
		/// BonusId1 through BonusNum4 form four id/count slots read as columns BonusIdN and
		/// BonusNumN. These slots and SuperValue are not overrides, so a caller holding only a
		/// ThemeConfig reference must cast to this concrete type to reach them.
		/// </summary>
		protected int m_BonusId1;
		public int BonusId1 
		{
			get
			{
				Initialize();
				return this.m_BonusId1;
			}
			protected set
			{
				this.m_BonusId1 = value;
			}
		}
		/// <summary>
		/// Count for slot 1. It is read from its own column and is not checked against BonusId1, so
		/// an id with a zero count, or the reverse, passes through unchanged.
		/// </summary>
		protected int m_BonusNum1;
		public int BonusNum1 
		{
			get
			{
				Initialize();
				return this.m_BonusNum1;
			}
			protected set
			{
				this.m_BonusNum1 = value;
			}
		}
		protected int m_BonusId2;
		public int BonusId2 
		{
			get
			{
				Initialize();
				return this.m_BonusId2;
			}
			protected set
			{
				this.m_BonusId2 = value;
			}
		}
		protected int m_BonusNum2;
		public int BonusNum2 
		{
			get
			{
				Initialize();
				return this.m_BonusNum2;
			}
			protected set
			{
				this.m_BonusNum2 = value;
			}
		}
		protected int m_BonusId3;
		public int BonusId3 
		{
			get
			{
				Initialize();
				return this.m_BonusId3;
			}
			protected set
			{
				this.m_BonusId3 = value;
			}
		}
		protected int m_BonusNum3;
		public int BonusNum3 
		{
			get
			{
				Initialize();
				return this.m_BonusNum3;
			}
			protected set
			{
				this.m_BonusNum3 = value;
			}
		}
		protected int m_BonusId4;
		public int BonusId4 
		{
			get
			{
				Initialize();
				return this.m_BonusId4;
			}
			protected set
			{
				this.m_BonusId4 = value;
			}
		}
		protected int m_BonusNum4;
		public int BonusNum4 
		{
			get
			{
				Initialize();
				return this.m_BonusNum4;
			}
			protected set
			{
				this.m_BonusNum4 = value;
			}
		}
		/// <summary>
		/// The only boolean column in this row, read with QueryBoolean rather than QueryInt.
		/// </summary>
		protected bool m_SuperValue;
		public bool SuperValue 
		{
			get
			{
				Initialize();
				return this.m_SuperValue;
			}
			protected set
			{
				this.m_SuperValue = value;
			}
		}

		/// <summary>
		/// The constructor sets m_HasBonus before any column is loaded. Code that checks the flag
		/// therefore sees true even on a row whose Initialize has not yet run.
		/// </summary>
		public ThemeWishDrawConfig_1170()
		{
			this.m_HasBonus = true;	
		}
		
		/// <summary>
		/// Loads all seventeen columns into the backing fields. It returns false at once if
		/// m_Initialized is already set. Otherwise the result is whatever ThemeConfig.Initialize
		/// returns.
		/// </summary>
		public override bool Initialize()
		{
			// This class reads m_Initialized but never assigns it. Whatever sets it decides
			// whether later getter calls repeat the queries; until then, each getter call reads
			// every column again.
			if (this.m_Initialized)
				return false;
			// Each column is looked up by a string key that must match the column name in the
			// loaded data exactly. Renaming a property without renaming its key string leaves the
			// property reading the old column.
			this.Loops = this.QueryInt("Loops"); 
			this.No = this.QueryInt("No"); 
			this.Name = this.QueryString("Name"); 
			this.Reset = this.QueryInt("Reset"); 
			this.Cond = this.QueryInt("Cond"); 
			this.Product = this.QueryString("Product"); 
			this.Price = this.QueryInt("Price"); 
			this.Icon = this.QueryString("Icon"); 
			// Slots are read in order: id then count, for 1 to 4. The order has no effect on the
			// result because each query is independent.
			this.BonusId1 = this.QueryInt("BonusId1"); 
			this.BonusNum1 = this.QueryInt("BonusNum1"); 
			this.BonusId2 = this.QueryInt("BonusId2"); 
			this.BonusNum2 = this.QueryInt("BonusNum2"); 
			this.BonusId3 = this.QueryInt("BonusId3"); 
			this.BonusNum3 = this.QueryInt("BonusNum3"); 
			this.BonusId4 = this.QueryInt("BonusId4"); 
			this.BonusNum4 = this.QueryInt("BonusNum4"); 
			this.SuperValue = this.QueryBoolean("SuperValue"); 

			// The base call comes last, so any logic in ThemeConfig.Initialize runs after every
			// field of this row is already populated.
			return base.Initialize();
		}
	}

	/// <summary>
	/// Every category class here passes the same ConfigAttribute argument. A new category should
	/// copy it, so that it is picked up alongside the others.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeWishDrawConfig_1190Category : ThemeConfigCategory
	{
		/// <summary>
		/// Static handle to the loaded category. It stays null until EndInit runs, and a later
		/// EndInit on another instance of the same class overwrites it.
		/// </summary>
		public static ThemeWishDrawConfig_1190Category Instance;

		public override Type ConfigType
		{
			// Tells the base category which row class to create for each entry. That class must
			// derive from ThemeConfig.
			get { return typeof (ThemeWishDrawConfig_1190); }
		}
		
		public override string ConfigFile
		{
			// Resource path relative to the config root. The suffix matches the row type so that
			// each category loads its own table.
			get { return "Theme/ThemeWishDrawConfig_1190"; }
		}

		public override void EndInit()
		{
			// base.EndInit runs before Instance is published, so code that reaches the category
			// through Instance sees it only after base initialization has finished.
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// Row type for the 1190 table, with the same columns and lazy loading as the 1170 row.
	/// </summary>
	public class ThemeWishDrawConfig_1190 : ThemeConfig
	{
		protected int m_Loops;
		public override int Loops 
		{
			get
			{
				// The first read of any property triggers Initialize, which fills every field of
				// this row, not just this one.
				Initialize();
				return this.m_Loops;
			}
			protected set
			{
				this.m_Loops = value;
			}
		}
		protected int m_No;
		public override int No 
		{
			get
			{
				Initialize();
				return this.m_No;
			}
			protected set
			{
				this.m_No = value;
			}
		}
		protected string m_Name;
		public override string Name 
		{
			get
			{
				Initialize();
				return this.m_Name;
			}
			protected set
			{
				this.m_Name = value;
			}
		}
		protected int m_Reset;
		public override int Reset 
		{
			get
			{
				Initialize();
				return this.m_Reset;
			}
			protected set
			{
				this.m_Reset = value;
			}
		}
		protected int m_Cond;
		public override int Cond 
		{
			get
			{
				Initialize();
				return this.m_Cond;
			}
			protected set
			{
				this.m_Cond = value;
			}
		}
		protected string m_Product;
		public override string Product 
		{
			get
			{
				Initialize();
				return this.m_Product;
			}
			protected set
			{
				this.m_Product = value;
			}
		}
		protected int m_Price;
		public override int Price 
		{
			get
			{
				Initialize();
				return this.m_Price;
			}
			protected set
			{
				this.m_Price = value;
			}
		}
		protected string m_Icon;
		public override string Icon 
		{
			get
			{
				Initialize();
				return this.m_Icon;
			}
			protected set
			{
				this.m_Icon = value;
			}
		}
		protected int m_BonusId1;
		public int BonusId1 
		{
			get
			{
				Initialize();
				return this.m_BonusId1;
			}
			protected set
			{
				this.m_BonusId1 = value;
			}
		}
		protected int m_BonusNum1;
		public int BonusNum1 
		{
			get
			{
				Initialize();
				return this.m_BonusNum1;
			}
			protected set
			{
				this.m_BonusNum1 = value;
			}
		}
		protected int m_BonusId2;
		public int BonusId2 
		{
			get
			{
				Initialize();
				return this.m_BonusId2;
			}
			protected set
			{
				this.m_BonusId2 = value;
			}
		}
		protected int m_BonusNum2;
		public int BonusNum2 
		{
			get
			{
				Initialize();
				return this.m_BonusNum2;
			}
			protected set
			{
				this.m_BonusNum2 = value;
			}
		}
		protected int m_BonusId3;
		public int BonusId3 
		{
			get
			{
				Initialize();
				return this.m_BonusId3;
			}
			protected set
			{
				this.m_BonusId3 = value;
			}
		}
		protected int m_BonusNum3;
		public int BonusNum3 
		{
			get
			{
				Initialize();
				return this.m_BonusNum3;
			}
			protected set
			{
				this.m_BonusNum3 = value;
			}
		}
		protected int m_BonusId4;
		public int BonusId4 
		{
			get
			{
				Initialize();
				return this.m_BonusId4;
			}
			protected set
			{
				this.m_BonusId4 = value;
			}
		}
		protected int m_BonusNum4;
		public int BonusNum4 
		{
			get
			{
				Initialize();
				return this.m_BonusNum4;
			}
			protected set
			{
				this.m_BonusNum4 = value;
			}
		}
		protected bool m_SuperValue;
		public bool SuperValue 
		{
			get
			{
				Initialize();
				return this.m_SuperValue;
			}
			protected set
			{
				this.m_SuperValue = value;
			}
		}

		/// <summary>
		/// Marks the row with m_HasBonus before any data is read, as the other wish-draw rows do.
		/// </summary>
		public ThemeWishDrawConfig_1190()
		{
			this.m_HasBonus = true;	
		}
		
		/// <summary>
		/// The columns are filled in the same order and under the same key strings as the 1170 row.
		/// Once m_Initialized is set, the result is false.
		/// </summary>
		public override bool Initialize()
		{
			// Without this guard, every property read would re-run all seventeen queries.
			if (this.m_Initialized)
				return false;
			this.Loops = this.QueryInt("Loops"); 
			this.No = this.QueryInt("No"); 
			this.Name = this.QueryString("Name"); 
			this.Reset = this.QueryInt("Reset"); 
			this.Cond = this.QueryInt("Cond"); 
			this.Product = this.QueryString("Product"); 
			this.Price = this.QueryInt("Price"); 
			this.Icon = this.QueryString("Icon"); 
			// Four bonus id/count pairs follow. Their values come straight from the table, with no
			// range or pairing check.
			this.BonusId1 = this.QueryInt("BonusId1"); 
			this.BonusNum1 = this.QueryInt("BonusNum1"); 
			this.BonusId2 = this.QueryInt("BonusId2"); 
			this.BonusNum2 = this.QueryInt("BonusNum2"); 
			this.BonusId3 = this.QueryInt("BonusId3"); 
			this.BonusNum3 = this.QueryInt("BonusNum3"); 
			this.BonusId4 = this.QueryInt("BonusId4"); 
			this.BonusNum4 = this.QueryInt("BonusNum4"); 
			// SuperValue is a per-row flag read as a boolean column.
			this.SuperValue = this.QueryBoolean("SuperValue"); 

			// The base result becomes the return value, so callers see ThemeConfig's success flag.
			return base.Initialize();
		}
	}

	/// <summary>
	/// Category for the 1210 table. It is registered under the same attribute argument as the other
	/// categories.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeWishDrawConfig_1210Category : ThemeConfigCategory
	{
		/// <summary>
		/// Set only by EndInit. Reading it before the category is loaded gives null.
		/// </summary>
		public static ThemeWishDrawConfig_1210Category Instance;

		public override Type ConfigType
		{
			// Row type created for each 1210 entry.
			get { return typeof (ThemeWishDrawConfig_1210); }
		}
		
		public override string ConfigFile
		{
			// Path of the 1210 table under the Theme folder.
			get { return "Theme/ThemeWishDrawConfig_1210"; }
		}

		public override void EndInit()
		{
			base.EndInit();
			// Published only after base.EndInit returns.
			Instance = this;
		}
	}

	/// <summary>
	/// Row type for the 1210 table. Its layout and loading are identical to the 1170 and 1190 rows.
	/// </summary>
	public class ThemeWishDrawConfig_1210 : ThemeConfig
	{
		protected int m_Loops;
		public override int Loops 
		{
			get
			{
				// A read here loads the whole row the first time, so the first read is the
				// expensive one.
				Initialize();
				return this.m_Loops;
			}
			protected set
			{
				this.m_Loops = value;
			}
		}
		protected int m_No;
		public override int No 
		{
			get
			{
				Initialize();
				return this.m_No;
			}
			protected set
			{
				this.m_No = value;
			}
		}
		protected string m_Name;
		public override string Name 
		{
			get
			{
				Initialize();
				return this.m_Name;
			}
			protected set
			{
				this.m_Name = value;
			}
		}
		protected int m_Reset;
		public override int Reset 
		{
			get
			{
				Initialize();
				return this.m_Reset;
			}
			protected set
			{
				this.m_Reset = value;
			}
		}
		protected int m_Cond;
		public override int Cond 
		{
			get
			{
				Initialize();
				return this.m_Cond;
			}
			protected set
			{
				this.m_Cond = value;
			}
		}
		protected string m_Product;
		public override string Product 
		{
			get
			{
				Initialize();
				return this.m_Product;
			}
			protected set
			{
				this.m_Product = value;
			}
		}
		protected int m_Price;
		public override int Price 
		{
			get
			{
				Initialize();
				return this.m_Price;
			}
			protected set
			{
				this.m_Price = value;
			}
		}
		protected string m_Icon;
		public override string Icon 
		{
			get
			{
				Initialize();
				return this.m_Icon;
			}
			protected set
			{
				this.m_Icon = value;
			}
		}
		protected int m_BonusId1;
		public int BonusId1 
		{
			get
			{
				Initialize();
				return this.m_BonusId1;
			}
			protected set
			{
				this.m_BonusId1 = value;
			}
		}
		protected int m_BonusNum1;
		public int BonusNum1 
		{
			get
			{
				Initialize();
				return this.m_BonusNum1;
			}
			protected set
			{
				this.m_BonusNum1 = value;
			}
		}
		protected int m_BonusId2;
		public int BonusId2 
		{
			get
			{
				Initialize();
				return this.m_BonusId2;
			}
			protected set
			{
				this.m_BonusId2 = value;
			}
		}
		protected int m_BonusNum2;
		public int BonusNum2 
		{
			get
			{
				Initialize();
				return this.m_BonusNum2;
			}
			protected set
			{
				this.m_BonusNum2 = value;
			}
		}
		protected int m_BonusId3;
		public int BonusId3 
		{
			get
			{
				Initialize();
				return this.m_BonusId3;
			}
			protected set
			{
				this.m_BonusId3 = value;
			}
		}
		protected int m_BonusNum3;
		public int BonusNum3 
		{
			get
			{
				Initialize();
				return this.m_BonusNum3;
			}
			protected set
			{
				this.m_BonusNum3 = value;
			}
		}
		protected int m_BonusId4;
		public int BonusId4 
		{
			get
			{
				Initialize();
				return this.m_BonusId4;
			}
			protected set
			{
				this.m_BonusId4 = value;
			}
		}
		protected int m_BonusNum4;
		public int BonusNum4 
		{
			get
			{
				Initialize();
				return this.m_BonusNum4;
			}
			protected set
			{
				this.m_BonusNum4 = value;
			}
		}
		protected bool m_SuperValue;
		public bool SuperValue 
		{
			get
			{
				Initialize();
				return this.m_SuperValue;
			}
			protected set
			{
				this.m_SuperValue = value;
			}
		}

		/// <summary>
		/// Sets the inherited bonus flag for every 1210 row.
		/// </summary>
		public ThemeWishDrawConfig_1210()
		{
			this.m_HasBonus = true;	
		}
		
		/// <summary>
		/// Reads all columns by name, then returns ThemeConfig.Initialize's result. If the row was
		/// already initialized, it returns false without querying.
		/// </summary>
		public override bool Initialize()
		{
			if (this.m_Initialized)
				return false;
			this.Loops = this.QueryInt("Loops"); 
			this.No = this.QueryInt("No"); 
			this.Name = this.QueryString("Name"); 
			this.Reset = this.QueryInt("Reset"); 
			this.Cond = this.QueryInt("Cond"); 
			this.Product = this.QueryString("Product"); 
			this.Price = this.QueryInt("Price"); 
			this.Icon = this.QueryString("Icon"); 
			this.BonusId1 = this.QueryInt("BonusId1"); 
			this.BonusNum1 = this.QueryInt("BonusNum1"); 
			this.BonusId2 = this.QueryInt("BonusId2"); 
			this.BonusNum2 = this.QueryInt("BonusNum2"); 
			this.BonusId3 = this.QueryInt("BonusId3"); 
			this.BonusNum3 = this.QueryInt("BonusNum3"); 
			this.BonusId4 = this.QueryInt("BonusId4"); 
			this.BonusNum4 = this.QueryInt("BonusNum4"); 
			// The last column read before handing off to the base class.
			this.SuperValue = this.QueryBoolean("SuperValue"); 

			return base.Initialize();
		}
	}

	/// <summary>
	/// Category for the 1230 table.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeWishDrawConfig_1230Category : ThemeConfigCategory
	{
		/// <summary>
		/// Static reference to the loaded 1230 category. It is assigned at the end of EndInit.
		/// </summary>
		public static ThemeWishDrawConfig_1230Category Instance;

		public override Type ConfigType
		{
			// Row class instantiated for each 1230 entry.
			get { return typeof (ThemeWishDrawConfig_1230); }
		}
		
		public override string ConfigFile
		{
			// Resource path for the 1230 data.
			get { return "Theme/ThemeWishDrawConfig_1230"; }
		}

		public override void EndInit()
		{
			base.EndInit();
			// Assignment follows base.EndInit, so Instance never refers to a half-initialized
			// category.
			Instance = this;
		}
	}

	/// <summary>
	/// Row type for the 1230 table, with the standard seventeen columns.
	/// </summary>
	public class ThemeWishDrawConfig_1230 : ThemeConfig
	{
		protected int m_Loops;
		public override int Loops 
		{
			get
			{
				// Same lazy pattern: Initialize, then the backing field.
				Initialize();
				return this.m_Loops;
			}
			protected set
			{
				this.m_Loops = value;
			}
		}
		protected int m_No;
		public override int No 
		{
			get
			{
				Initialize();
				return this.m_No;
			}
			protected set
			{
				this.m_No = value;
			}
		}
		protected string m_Name;
		public override string Name 
		{
			get
			{
				Initialize();
				return this.m_Name;
			}
			protected set
			{
				this.m_Name = value;
			}
		}
		protected int m_Reset;
		public override int Reset 
		{
			get
			{
				Initialize();
				return this.m_Reset;
			}
			protected set
			{
				this.m_Reset = value;
			}
		}
		protected int m_Cond;
		public override int Cond 
		{
			get
			{
				Initialize();
				return this.m_Cond;
			}
			protected set
			{
				this.m_Cond = value;
			}
		}
		protected string m_Product;
		public override string Product 
		{
			get
			{
				Initialize();
				return this.m_Product;
			}
			protected set
			{
				this.m_Product = value;
			}
		}
		protected int m_Price;
		public override int Price 
		{
			get
			{
				Initialize();
				return this.m_Price;
			}
			protected set
			{
				this.m_Price = value;
			}
		}
		protected string m_Icon;
		public override string Icon 
		{
			get
			{
				Initialize();
				return this.m_Icon;
			}
			protected set
			{
				this.m_Icon = value;
			}
		}
		protected int m_BonusId1;
		public int BonusId1 
		{
			get
			{
				Initialize();
				return this.m_BonusId1;
			}
			protected set
			{
				this.m_BonusId1 = value;
			}
		}
		protected int m_BonusNum1;
		public int BonusNum1 
		{
			get
			{
				Initialize();
				return this.m_BonusNum1;
			}
			protected set
			{
				this.m_BonusNum1 = value;
			}
		}
		protected int m_BonusId2;
		public int BonusId2 
		{
			get
			{
				Initialize();
				return this.m_BonusId2;
			}
			protected set
			{
				this.m_BonusId2 = value;
			}
		}
		protected int m_BonusNum2;
		public int BonusNum2 
		{
			get
			{
				Initialize();
				return this.m_BonusNum2;
			}
			protected set
			{
				this.m_BonusNum2 = value;
			}
		}
		protected int m_BonusId3;
		public int BonusId3 
		{
			get
			{
				Initialize();
				return this.m_BonusId3;
			}
			protected set
			{
				this.m_BonusId3 = value;
			}
		}
		protected int m_BonusNum3;
		public int BonusNum3 
		{
			get
			{
				Initialize();
				return this.m_BonusNum3;
			}
			protected set
			{
				this.m_BonusNum3 = value;
			}
		}
		protected int m_BonusId4;
		public int BonusId4 
		{
			get
			{
				Initialize();
				return this.m_BonusId4;
			}
			protected set
			{
				this.m_BonusId4 = value;
			}
		}
		protected int m_BonusNum4;
		public int BonusNum4 
		{
			get
			{
				Initialize();
				return this.m_BonusNum4;
			}
			protected set
			{
				this.m_BonusNum4 = value;
			}
		}
		protected bool m_SuperValue;
		public bool SuperValue 
		{
			get
			{
				Initialize();
				return this.m_SuperValue;
			}
			protected set
			{
				this.m_SuperValue = value;
			}
		}

		/// <summary>
		/// Sets m_HasBonus to true before loading, as for the other rows.
		/// </summary>
		public ThemeWishDrawConfig_1230()
		{
			this.m_HasBonus = true;	
		}
		
		/// <summary>
		/// Populates every field under the shared guard. The key strings must match the 1230
		/// table's column names.
		/// </summary>
		public override bool Initialize()
		{
			if (this.m_Initialized)
				return false;
			this.Loops = this.QueryInt("Loops"); 
			this.No = this.QueryInt("No"); 
			this.Name = this.QueryString("Name"); 
			this.Reset = this.QueryInt("Reset"); 
			this.Cond = this.QueryInt("Cond"); 
			this.Product = this.QueryString("Product"); 
			this.Price = this.QueryInt("Price"); 
			this.Icon = this.QueryString("Icon"); 
			this.BonusId1 = this.QueryInt("BonusId1"); 
			this.BonusNum1 = this.QueryInt("BonusNum1"); 
			this.BonusId2 = this.QueryInt("BonusId2"); 
			this.BonusNum2 = this.QueryInt("BonusNum2"); 
			this.BonusId3 = this.QueryInt("BonusId3"); 
			this.BonusNum3 = this.QueryInt("BonusNum3"); 
			this.BonusId4 = this.QueryInt("BonusId4"); 
			this.BonusNum4 = this.QueryInt("BonusNum4"); 
			// The boolean SuperValue column is queried after all four bonus slots.
			this.SuperValue = this.QueryBoolean("SuperValue"); 

			// The base class runs its own initialization with this row's fields already set.
			return base.Initialize();
		}
	}

	/// <summary>
	/// Category for the 1250 table.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeWishDrawConfig_1250Category : ThemeConfigCategory
	{
		/// <summary>
		/// Remains null until this category's EndInit completes.
		/// </summary>
		public static ThemeWishDrawConfig_1250Category Instance;

		public override Type ConfigType
		{
			// Row class used for 1250 entries.
			get { return typeof (ThemeWishDrawConfig_1250); }
		}
		
		public override string ConfigFile
		{
			// Path of the 1250 table.
			get { return "Theme/ThemeWishDrawConfig_1250"; }
		}

		public override void EndInit()
		{
			base.EndInit();
			// Published after the base has finished its own end-of-initialization work.
			Instance = this;
		}
	}

	/// <summary>
	/// Row type for the 1250 table, with the standard column set.
	/// </summary>
	public class ThemeWishDrawConfig_1250 : ThemeConfig
	{
		protected int m_Loops;
		public override int Loops 
		{
			get
			{
				Initialize();
				return this.m_Loops;
			}
			protected set
			{
				this.m_Loops = value;
			}
		}
		protected int m_No;
		public override int No 
		{
			get
			{
				Initialize();
				return this.m_No;
			}
			protected set
			{
				this.m_No = value;
			}
		}
		protected string m_Name;
		public override string Name 
		{
			get
			{
				Initialize();
				return this.m_Name;
			}
			protected set
			{
				this.m_Name = value;
			}
		}
		protected int m_Reset;
		public override int Reset 
		{
			get
			{
				Initialize();
				return this.m_Reset;
			}
			protected set
			{
				this.m_Reset = value;
			}
		}
		protected int m_Cond;
		public override int Cond 
		{
			get
			{
				Initialize();
				return this.m_Cond;
			}
			protected set
			{
				this.m_Cond = value;
			}
		}
		protected string m_Product;
		public override string Product 
		{
			get
			{
				Initialize();
				return this.m_Product;
			}
			protected set
			{
				this.m_Product = value;
			}
		}
		protected int m_Price;
		public override int Price 
		{
			get
			{
				Initialize();
				return this.m_Price;
			}
			protected set
			{
				this.m_Price = value;
			}
		}
		protected string m_Icon;
		public override string Icon 
		{
			get
			{
				Initialize();
				return this.m_Icon;
			}
			protected set
			{
				this.m_Icon = value;
			}
		}
		protected int m_BonusId1;
		public int BonusId1 
		{
			get
			{
				Initialize();
				return this.m_BonusId1;
			}
			protected set
			{
				this.m_BonusId1 = value;
			}
		}
		protected int m_BonusNum1;
		public int BonusNum1 
		{
			get
			{
				Initialize();
				return this.m_BonusNum1;
			}
			protected set
			{
				this.m_BonusNum1 = value;
			}
		}
		protected int m_BonusId2;
		public int BonusId2 
		{
			get
			{
				Initialize();
				return this.m_BonusId2;
			}
			protected set
			{
				this.m_BonusId2 = value;
			}
		}
		protected int m_BonusNum2;
		public int BonusNum2 
		{
			get
			{
				Initialize();
				return this.m_BonusNum2;
			}
			protected set
			{
				this.m_BonusNum2 = value;
			}
		}
		protected int m_BonusId3;
		public int BonusId3 
		{
			get
			{
				Initialize();
				return this.m_BonusId3;
			}
			protected set
			{
				this.m_BonusId3 = value;
			}
		}
		protected int m_BonusNum3;
		public int BonusNum3 
		{
			get
			{
				Initialize();
				return this.m_BonusNum3;
			}
			protected set
			{
				this.m_BonusNum3 = value;
			}
		}
		protected int m_BonusId4;
		public int BonusId4 
		{
			get
			{
				Initialize();
				return this.m_BonusId4;
			}
			protected set
			{
				this.m_BonusId4 = value;
			}
		}
		protected int m_BonusNum4;
		public int BonusNum4 
		{
			get
			{
				Initialize();
				return this.m_BonusNum4;
			}
			protected set
			{
				this.m_BonusNum4 = value;
			}
		}
		protected bool m_SuperValue;
		public bool SuperValue 
		{
			get
			{
				Initialize();
				return this.m_SuperValue;
			}
			protected set
			{
				this.m_SuperValue = value;
			}
		}

		/// <summary>
		/// Each 1250 row is flagged as having a bonus.
		/// </summary>
		public ThemeWishDrawConfig_1250()
		{
			this.m_HasBonus = true;	
		}
		
		/// <summary>
		/// Same loading sequence as the other rows. It returns false at once if already
		/// initialized.
		/// </summary>
		public override bool Initialize()
		{
			if (this.m_Initialized)
				return false;
			this.Loops = this.QueryInt("Loops"); 
			this.No = this.QueryInt("No"); 
			this.Name = this.QueryString("Name"); 
			this.Reset = this.QueryInt("Reset"); 
			this.Cond = this.QueryInt("Cond"); 
			this.Product = this.QueryString("Product"); 
			this.Price = this.QueryInt("Price"); 
			this.Icon = this.QueryString("Icon"); 
			this.BonusId1 = this.QueryInt("BonusId1"); 
			this.BonusNum1 = this.QueryInt("BonusNum1"); 
			this.BonusId2 = this.QueryInt("BonusId2"); 
			this.BonusNum2 = this.QueryInt("BonusNum2"); 
			this.BonusId3 = this.QueryInt("BonusId3"); 
			this.BonusNum3 = this.QueryInt("BonusNum3"); 
			this.BonusId4 = this.QueryInt("BonusId4"); 
			this.BonusNum4 = this.QueryInt("BonusNum4"); 
			// Read as a boolean; every other column here is an int or a string.
			this.SuperValue = this.QueryBoolean("SuperValue"); 

			return base.Initialize();
		}
	}

	/// <summary>
	/// Category for the 140 table.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeWishDrawConfig_140Category : ThemeConfigCategory
	{
		/// <summary>
		/// Static handle, set by EndInit.
		/// </summary>
		public static ThemeWishDrawConfig_140Category Instance;

		public override Type ConfigType
		{
			// Row class for 140 entries. That row type has no SuperValue property.
			get { return typeof (ThemeWishDrawConfig_140); }
		}
		
		public override string ConfigFile
		{
			// Path of the 140 table.
			get { return "Theme/ThemeWishDrawConfig_140"; }
		}

		public override void EndInit()
		{
			base.EndInit();
			// Assigned after base.EndInit, as in the other categories.
			Instance = this;
		}
	}

	/// <summary>
	/// Row type for the 140 table. It has the same columns as the other rows except SuperValue, so
	/// code that reads SuperValue from other wish-draw rows cannot treat this type the same way.
	/// </summary>
	public class ThemeWishDrawConfig_140 : ThemeConfig
	{
		protected int m_Loops;
		public override int Loops 
		{
			get
			{
				Initialize();
				return this.m_Loops;
			}
			protected set
			{
				this.m_Loops = value;
			}
		}
		protected int m_No;
		public override int No 
		{
			get
			{
				Initialize();
				return this.m_No;
			}
			protected set
			{
				this.m_No = value;
			}
		}
		protected string m_Name;
		public override string Name 
		{
			get
			{
				Initialize();
				return this.m_Name;
			}
			protected set
			{
				this.m_Name = value;
			}
		}
		protected int m_Reset;
		public override int Reset 
		{
			get
			{
				Initialize();
				return this.m_Reset;
			}
			protected set
			{
				this.m_Reset = value;
			}
		}
		protected int m_Cond;
		public override int Cond 
		{
			get
			{
				Initialize();
				return this.m_Cond;
			}
			protected set
			{
				this.m_Cond = value;
			}
		}
		protected string m_Product;
		public override string Product 
		{
			get
			{
				Initialize();
				return this.m_Product;
			}
			protected set
			{
				this.m_Product = value;
			}
		}
		protected int m_Price;
		public override int Price 
		{
			get
			{
				Initialize();
				return this.m_Price;
			}
			protected set
			{
				this.m_Price = value;
			}
		}
		protected string m_Icon;
		public override string Icon 
		{
			get
			{
				Initialize();
				return this.m_Icon;
			}
			protected set
			{
				this.m_Icon = value;
			}
		}
		protected int m_BonusId1;
		public int BonusId1 
		{
			get
			{
				Initialize();
				return this.m_BonusId1;
			}
			protected set
			{
				this.m_BonusId1 = value;
			}
		}
		protected int m_BonusNum1;
		public int BonusNum1 
		{
			get
			{
				Initialize();
				return this.m_BonusNum1;
			}
			protected set
			{
				this.m_BonusNum1 = value;
			}
		}
		protected int m_BonusId2;
		public int BonusId2 
		{
			get
			{
				Initialize();
				return this.m_BonusId2;
			}
			protected set
			{
				this.m_BonusId2 = value;
			}
		}
		protected int m_BonusNum2;
		public int BonusNum2 
		{
			get
			{
				Initialize();
				return this.m_BonusNum2;
			}
			protected set
			{
				this.m_BonusNum2 = value;
			}
		}
		protected int m_BonusId3;
		public int BonusId3 
		{
			get
			{
				Initialize();
				return this.m_BonusId3;
			}
			protected set
			{
				this.m_BonusId3 = value;
			}
		}
		protected int m_BonusNum3;
		public int BonusNum3 
		{
			get
			{
				Initialize();
				return this.m_BonusNum3;
			}
			protected set
			{
				this.m_BonusNum3 = value;
			}
		}
		protected int m_BonusId4;
		public int BonusId4 
		{
			get
			{
				Initialize();
				return this.m_BonusId4;
			}
			protected set
			{
				this.m_BonusId4 = value;
			}
		}
		protected int m_BonusNum4;
		public int BonusNum4 
		{
			get
			{
				Initialize();
				return this.m_BonusNum4;
			}
			protected set
			{
				this.m_BonusNum4 = value;
			}
		}

		/// <summary>
		/// Sets the inherited bonus flag, as the other rows do.
		/// </summary>
		public ThemeWishDrawConfig_140()
		{
			this.m_HasBonus = true;	
		}
		
		/// <summary>
		/// Loads sixteen columns, with no SuperValue query. If a SuperValue column is ever added to
		/// the 140 data, this type will not read it until a property and a QueryBoolean call are
		/// added.
		/// </summary>
		public override bool Initialize()
		{
			if (this.m_Initialized)
				return false;
			this.Loops = this.QueryInt("Loops"); 
			this.No = this.QueryInt("No"); 
			this.Name = this.QueryString("Name"); 
			this.Reset = this.QueryInt("Reset"); 
			this.Cond = this.QueryInt("Cond"); 
			this.Product = this.QueryString("Product"); 
			this.Price = this.QueryInt("Price"); 
			this.Icon = this.QueryString("Icon"); 
			this.BonusId1 = this.QueryInt("BonusId1"); 
			this.BonusNum1 = this.QueryInt("BonusNum1"); 
			this.BonusId2 = this.QueryInt("BonusId2"); 
			this.BonusNum2 = this.QueryInt("BonusNum2"); 
			this.BonusId3 = this.QueryInt("BonusId3"); 
			this.BonusNum3 = this.QueryInt("BonusNum3"); 
			this.BonusId4 = this.QueryInt("BonusId4"); 
			// The final column for this row type; control passes straight to the base initializer
			// after it.
			this.BonusNum4 = this.QueryInt("BonusNum4"); 

			// Returns ThemeConfig.Initialize's result once the sixteen fields are set.
			return base.Initialize();
		}
	}

	/// <summary>
	/// Category for the 4000 table.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeWishDrawConfig_4000Category : ThemeConfigCategory
	{
		/// <summary>
		/// Static reference to the loaded 4000 category.
		/// </summary>
		public static ThemeWishDrawConfig_4000Category Instance;

		public override Type ConfigType
		{
			// Row class created for each 4000 entry.
			get { return typeof (ThemeWishDrawConfig_4000); }
		}
		
		public override string ConfigFile
		{
			// Resource path of the 4000 table.
			get { return "Theme/ThemeWishDrawConfig_4000"; }
		}

		public override void EndInit()
		{
			base.EndInit();
			// Publishing after base.EndInit keeps Instance from exposing a category whose base
			// setup has not finished.
			Instance = this;
		}
	}

	/// <summary>
	/// Row type for the 4000 table, with the full seventeen-column layout including SuperValue.
	/// </summary>
	public class ThemeWishDrawConfig_4000 : ThemeConfig
	{
		protected int m_Loops;
		public override int Loops 
		{
			get
			{
				// The first access loads every column of the row.
				Initialize();
				return this.m_Loops;
			}
			protected set
			{
				this.m_Loops = value;
			}
		}
		protected int m_No;
		public override int No 
		{
			get
			{
				Initialize();
				return this.m_No;
			}
			protected set
			{
				this.m_No = value;
			}
		}
		protected string m_Name;
		public override string Name 
		{
			get
			{
				Initialize();
				return this.m_Name;
			}
			protected set
			{
				this.m_Name = value;
			}
		}
		protected int m_Reset;
		public override int Reset 
		{
			get
			{
				Initialize();
				return this.m_Reset;
			}
			protected set
			{
				this.m_Reset = value;
			}
		}
		protected int m_Cond;
		public override int Cond 
		{
			get
			{
				Initialize();
				return this.m_Cond;
			}
			protected set
			{
				this.m_Cond = value;
			}
		}
		protected string m_Product;
		public override string Product 
		{
			get
			{
				Initialize();
				return this.m_Product;
			}
			protected set
			{
				this.m_Product = value;
			}
		}
		protected int m_Price;
		public override int Price 
		{
			get
			{
				Initialize();
				return this.m_Price;
			}
			protected set
			{
				this.m_Price = value;
			}
		}
		protected string m_Icon;
		public override string Icon 
		{
			get
			{
				Initialize();
				return this.m_Icon;
			}
			protected set
			{
				this.m_Icon = value;
			}
		}
		protected int m_BonusId1;
		public int BonusId1 
		{
			get
			{
				Initialize();
				return this.m_BonusId1;
			}
			protected set
			{
				this.m_BonusId1 = value;
			}
		}
		protected int m_BonusNum1;
		public int BonusNum1 
		{
			get
			{
				Initialize();
				return this.m_BonusNum1;
			}
			protected set
			{
				this.m_BonusNum1 = value;
			}
		}
		protected int m_BonusId2;
		public int BonusId2 
		{
			get
			{
				Initialize();
				return this.m_BonusId2;
			}
			protected set
			{
				this.m_BonusId2 = value;
			}
		}
		protected int m_BonusNum2;
		public int BonusNum2 
		{
			get
			{
				Initialize();
				return this.m_BonusNum2;
			}
			protected set
			{
				this.m_BonusNum2 = value;
			}
		}
		protected int m_BonusId3;
		public int BonusId3 
		{
			get
			{
				Initialize();
				return this.m_BonusId3;
			}
			protected set
			{
				this.m_BonusId3 = value;
			}
		}
		protected int m_BonusNum3;
		public int BonusNum3 
		{
			get
			{
				Initialize();
				return this.m_BonusNum3;
			}
			protected set
			{
				this.m_BonusNum3 = value;
			}
		}
		protected int m_BonusId4;
		public int BonusId4 
		{
			get
			{
				Initialize();
				return this.m_BonusId4;
			}
			protected set
			{
				this.m_BonusId4 = value;
			}
		}
		protected int m_BonusNum4;
		public int BonusNum4 
		{
			get
			{
				Initialize();
				return this.m_BonusNum4;
			}
			protected set
			{
				this.m_BonusNum4 = value;
			}
		}
		protected bool m_SuperValue;
		public bool SuperValue 
		{
			get
			{
				Initialize();
				return this.m_SuperValue;
			}
			protected set
			{
				this.m_SuperValue = value;
			}
		}

		/// <summary>
		/// Marks each 4000 row with m_HasBonus.
		/// </summary>
		public ThemeWishDrawConfig_4000()
		{
			this.m_HasBonus = true;	
		}
		
		/// <summary>
		/// Same guarded loader as the other rows. All columns are filled before
		/// ThemeConfig.Initialize runs.
		/// </summary>
		public override bool Initialize()
		{
			if (this.m_Initialized)
				return false;
			this.Loops = this.QueryInt("Loops"); 
			this.No = this.QueryInt("No"); 
			this.Name = this.QueryString("Name"); 
			this.Reset = this.QueryInt("Reset"); 
			this.Cond = this.QueryInt("Cond"); 
			this.Product = this.QueryString("Product"); 
			this.Price = this.QueryInt("Price"); 
			this.Icon = this.QueryString("Icon"); 
			this.BonusId1 = this.QueryInt("BonusId1"); 
			this.BonusNum1 = this.QueryInt("BonusNum1"); 
			this.BonusId2 = this.QueryInt("BonusId2"); 
			this.BonusNum2 = this.QueryInt("BonusNum2"); 
			this.BonusId3 = this.QueryInt("BonusId3"); 
			this.BonusNum3 = this.QueryInt("BonusNum3"); 
			this.BonusId4 = this.QueryInt("BonusId4"); 
			this.BonusNum4 = this.QueryInt("BonusNum4"); 
			// SuperValue is present here, unlike in the 140 row.
			this.SuperValue = this.QueryBoolean("SuperValue"); 

			// The base class's return value is passed back unchanged.
			return base.Initialize();
		}
	}

	/// <summary>
	/// Category for the 4020 table, registered under the shared attribute argument.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeWishDrawConfig_4020Category : ThemeConfigCategory
	{
		/// <summary>
		/// Null until EndInit runs for this category.
		/// </summary>
		public static ThemeWishDrawConfig_4020Category Instance;

		public override Type ConfigType
		{
			// Names ThemeWishDrawConfig_4020 as the row type for each entry.
			get { return typeof (ThemeWishDrawConfig_4020); }
		}
		
		public override string ConfigFile
		{
			// Path of the 4020 table under Theme.
			get { return "Theme/ThemeWishDrawConfig_4020"; }
		}

		public override void EndInit()
		{
			base.EndInit();
			// Set last, once base.EndInit has returned.
			Instance = this;
		}
	}

}
