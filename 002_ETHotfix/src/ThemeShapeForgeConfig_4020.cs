/*
 * Defines row types for three shape-forge tables (4020, 4040 and 4060) and category classes for
 * 4040 and 4060, each of which names a row type and a resource path. Each row class loads its
 * columns lazily: every public getter first calls Initialize. On its first effective call,
 * Initialize fills all thirteen backing fields through QueryInt or QueryString; once m_Initialized
 * is true, it returns false without reading again. Each category stores itself in a static
 * Instance field only after base.EndInit has returned, so code reading Instance has to run after
 * that point.
 */
using System;
using ETModel;
namespace ETHotfix
{
	/// <summary>
	/// One row of the 4020 table. Loops, No, Cond, Cond2 and Product override ThemeConfig members,
	/// while the four BonusId/BonusNum pairs are declared here without override, so they are
	/// reachable only through a reference typed as this class.
	/// </summary>
	public class ThemeShapeForgeConfig_4020: ThemeConfig
	{
		/// <summary>
		/// Within this class these fields are written only through the protected setters, and they
		/// hold 0 or null until Initialize has run.
		/// </summary>
		protected int m_Loops;
		protected int m_No;
		protected int m_Cond;
		protected int m_Cond2;
		protected string m_Product;
		/// <summary>
		/// BonusIdN and BonusNumN pair up by slot number; each of the four slots is read from its
		/// own columns, and nothing here checks that an id comes with a matching count.
		/// </summary>
		protected int m_BonusId1;
		protected int m_BonusNum1;
		protected int m_BonusId2;
		protected int m_BonusNum2;
		protected int m_BonusId3;
		protected int m_BonusNum3;
		protected int m_BonusId4;
		protected int m_BonusNum4;

		public override int Loops
		{
			get
			{
				// Calling Initialize here makes the first read of any property load every column
				// at once; the returned bool is ignored, so a repeat call just falls through to
				// the cached field.
				Initialize();
				return m_Loops;
			}
			// The setter writes the field without calling Initialize, which lets Initialize assign
			// through it without recursing into itself.
			protected set
			{
				m_Loops = value;
			}
		}

		public override int No
		{
			get
			{
				Initialize();
				return m_No;
			}
			protected set
			{
				m_No = value;
			}
		}

		public override int Cond
		{
			get
			{
				Initialize();
				return m_Cond;
			}
			protected set
			{
				m_Cond = value;
			}
		}

		public override int Cond2
		{
			get
			{
				Initialize();
				return m_Cond2;
			}
			protected set
			{
				m_Cond2 = value;
			}
		}

		public override string Product
		{
			get
			{
				Initialize();
				return m_Product;
			}
			protected set
			{
				m_Product = value;
			}
		}

		public int BonusId1
		{
			get
			{
				Initialize();
				return m_BonusId1;
			}
			protected set
			{
				m_BonusId1 = value;
			}
		}

		public int BonusNum1
		{
			get
			{
				Initialize();
				return m_BonusNum1;
			}
			protected set
			{
				m_BonusNum1 = value;
			}
		}

		public int BonusId2
		{
			get
			{
				Initialize();
				return m_BonusId2;
			}
			protected set
			{
				m_BonusId2 = value;
			}
		}

		public int BonusNum2
		{
			get
			{
				Initialize();
				return m_BonusNum2;
			}
			protected set
			{
				m_BonusNum2 = value;
			}
		}

		public int BonusId3
		{
			get
			{
				Initialize();
				return m_BonusId3;
			}
			protected set
			{
				m_BonusId3 = value;
			}
		}

		public int BonusNum3
		{
			get
			{
				Initialize();
				return m_BonusNum3;
			}
			protected set
			{
				m_BonusNum3 = value;
			}
		}

		public int BonusId4
		{
			get
			{
				Initialize();
				return m_BonusId4;
			}
			protected set
			{
				m_BonusId4 = value;
			}
		}

		public int BonusNum4
		{
			get
			{
				Initialize();
				return m_BonusNum4;
			}
			protected set
			{
				m_BonusNum4 = value;
			}
		}


		/// <summary>
		/// Sets the inherited m_HasBonus flag before any column is read, so it is already true
		/// whether or not Initialize has run.
		/// </summary>
		public ThemeShapeForgeConfig_4020()
		{
			m_HasBonus = true;
		}

		/// <summary>
		/// Example: on a fresh row, reading Cond calls Initialize, which finds m_Initialized false,
		/// queries all thirteen columns in order and returns base.Initialize(); a later read of
		/// BonusNum4 calls Initialize again and, once m_Initialized is true, gets false back and
		/// returns the value loaded the first time.
		/// </summary>
		public override bool Initialize()
		{
			// m_Initialized is never assigned in this class; until it becomes true, every getter
			// call reruns all the queries below.
			if (m_Initialized)
			{
				return false;
			}
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Cond = QueryInt("Cond");
			Cond2 = QueryInt("Cond2");
			Product = QueryString("Product");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			BonusId4 = QueryInt("BonusId4");
			BonusNum4 = QueryInt("BonusNum4");
			// Runs only after every column here is stored, and its result becomes this method's
			// return value.
			return base.Initialize();
        }
        }

	/// <summary>
	/// Ties the row type ThemeShapeForgeConfig_4040 to the path in ConfigFile; both members name
	/// the 4040 table and must stay in step.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeShapeForgeConfig_4040Category : ThemeConfigCategory
	{
		/// <summary>
		/// Stays null until EndInit runs; if a second instance of this category finishes EndInit,
		/// it replaces the first.
		/// </summary>
		public static ThemeShapeForgeConfig_4040Category Instance;

		public override Type ConfigType
		{
			get
			{
				return typeof(ThemeShapeForgeConfig_4040);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeShapeForgeConfig_4040";
			}
		}

		public override void EndInit()
		{
			// The base step runs first, so Instance is published only after it completes; if it
			// throws, Instance keeps its previous value.
			base.EndInit();
			Instance = this;
		}
    }

	/// <summary>
	/// Same column layout and lazy loading as the 4020 row; only the type and its table differ.
	/// </summary>
	public class ThemeShapeForgeConfig_4040: ThemeConfig
	{
		protected int m_Loops;
		protected int m_No;
		protected int m_Cond;
		protected int m_Cond2;
		protected string m_Product;
		protected int m_BonusId1;
		protected int m_BonusNum1;
		protected int m_BonusId2;
		protected int m_BonusNum2;
		protected int m_BonusId3;
		protected int m_BonusNum3;
		protected int m_BonusId4;
		protected int m_BonusNum4;

		public override int Loops
		{
			get
			{
				Initialize();
				return m_Loops;
			}
			protected set
			{
				m_Loops = value;
			}
		}

		public override int No
		{
			get
			{
				Initialize();
				return m_No;
			}
			protected set
			{
				m_No = value;
			}
		}

		public override int Cond
		{
			get
			{
				Initialize();
				return m_Cond;
			}
			protected set
			{
				m_Cond = value;
			}
		}

		public override int Cond2
		{
			get
			{
				Initialize();
				return m_Cond2;
			}
			protected set
			{
				m_Cond2 = value;
			}
		}

		public override string Product
		{
			get
			{
				Initialize();
				return m_Product;
			}
			protected set
			{
				m_Product = value;
			}
		}

		public int BonusId1
		{
			get
			{
				Initialize();
				return m_BonusId1;
			}
			protected set
			{
				m_BonusId1 = value;
			}
		}

		public int BonusNum1
		{
			get
			{
				Initialize();
				return m_BonusNum1;
			}
			protected set
			{
				m_BonusNum1 = value;
			}
		}

		public int BonusId2
		{
			get
			{
				Initialize();
				return m_BonusId2;
			}
			protected set
			{
				m_BonusId2 = value;
			}
		}

		public int BonusNum2
		{
			get
			{
				Initialize();
				return m_BonusNum2;
			}
			protected set
			{
				m_BonusNum2 = value;
			}
		}

		public int BonusId3
		{
			get
			{
				Initialize();
				return m_BonusId3;
			}
			protected set
			{
				m_BonusId3 = value;
			}
		}

		public int BonusNum3
		{
			get
			{
				Initialize();
				return m_BonusNum3;
			}
			protected set
			{
				m_BonusNum3 = value;
			}
		}

		public int BonusId4
		{
			get
			{
				Initialize();
				return m_BonusId4;
			}
			protected set
			{
				m_BonusId4 = value;
			}
		}

		public int BonusNum4
		{
			get
			{
				Initialize();
				return m_BonusNum4;
			}
			protected set
			{
				m_BonusNum4 = value;
			}
		}


		public ThemeShapeForgeConfig_4040()
		{
			m_HasBonus = true;
		}

		/// <summary>
		/// Reads the same thirteen columns in the same order as the 4020 row; adding a column to
		/// any of these classes needs a field, a property and a line here.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Cond = QueryInt("Cond");
			Cond2 = QueryInt("Cond2");
			Product = QueryString("Product");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			BonusId4 = QueryInt("BonusId4");
			BonusNum4 = QueryInt("BonusNum4");
			return base.Initialize();
        }
        }

	/// <summary>
	/// Category for the 4060 table, built the same way as the 4040 category.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeShapeForgeConfig_4060Category : ThemeConfigCategory
	{
		public static ThemeShapeForgeConfig_4060Category Instance;

		public override Type ConfigType
		{
			get
			{
				return typeof(ThemeShapeForgeConfig_4060);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeShapeForgeConfig_4060";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			// Assigned last, so ThemeShapeForgeConfig_4060Category.Instance is never set before
			// base.EndInit returns.
			Instance = this;
		}
    }

	public class ThemeShapeForgeConfig_4060: ThemeConfig
	{
		protected int m_Loops;
		protected int m_No;
		protected int m_Cond;
		protected int m_Cond2;
		protected string m_Product;
		protected int m_BonusId1;
		protected int m_BonusNum1;
		protected int m_BonusId2;
		protected int m_BonusNum2;
		protected int m_BonusId3;
		protected int m_BonusNum3;
		protected int m_BonusId4;
		protected int m_BonusNum4;

		public override int Loops
		{
			get
			{
				Initialize();
				return m_Loops;
			}
			protected set
			{
				m_Loops = value;
			}
		}

		public override int No
		{
			get
			{
				Initialize();
				return m_No;
			}
			protected set
			{
				m_No = value;
			}
		}

		public override int Cond
		{
			get
			{
				Initialize();
				return m_Cond;
			}
			protected set
			{
				m_Cond = value;
			}
		}

		public override int Cond2
		{
			get
			{
				Initialize();
				return m_Cond2;
			}
			protected set
			{
				m_Cond2 = value;
			}
		}

		public override string Product
		{
			get
			{
				Initialize();
				return m_Product;
			}
			protected set
			{
				m_Product = value;
			}
		}

		public int BonusId1
		{
			get
			{
				Initialize();
				return m_BonusId1;
			}
			protected set
			{
				m_BonusId1 = value;
			}
		}

		public int BonusNum1
		{
			get
			{
				Initialize();
				return m_BonusNum1;
			}
			protected set
			{
				m_BonusNum1 = value;
			}
		}

		public int BonusId2
		{
			get
			{
				Initialize();
				return m_BonusId2;
			}
			protected set
			{
				m_BonusId2 = value;
			}
		}

		public int BonusNum2
		{
			get
			{
				Initialize();
				return m_BonusNum2;
			}
			protected set
			{
				m_BonusNum2 = value;
			}
		}

		public int BonusId3
		{
			get
			{
				Initialize();
				return m_BonusId3;
			}
			protected set
			{
				m_BonusId3 = value;
			}
		}

		public int BonusNum3
		{
			get
			{
				Initialize();
				return m_BonusNum3;
			}
			protected set
			{
				m_BonusNum3 = value;
			}
		}

		public int BonusId4
		{
			get
			{
				Initialize();
				return m_BonusId4;
			}
			protected set
			{
				m_BonusId4 = value;
			}
		}

		public int BonusNum4
		{
			get
			{
				Initialize();
				return m_BonusNum4;
			}
			protected set
			{
				m_BonusNum4 = value;
			}
		}


		public ThemeShapeForgeConfig_4060()
		{
			m_HasBonus = true;
		}

		/// <summary>
		/// Returns false without touching any field when m_Initialized is already true; otherwise
		/// it passes on whatever base.Initialize() reports.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Cond = QueryInt("Cond");
			Cond2 = QueryInt("Cond2");
			Product = QueryString("Product");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			BonusId4 = QueryInt("BonusId4");
			BonusNum4 = QueryInt("BonusNum4");
			return base.Initialize();
        }
        }
}
