/*
 * Defines an unnumbered shop table and six numbered variants (1001, 1002, 1003, 1011, 1012, 1013),
 * each as a category class paired with a row class, plus a category for 1014. Each category maps
 * its row type to a resource path under Theme/ and stores itself in a static Instance field once
 * base.EndInit has returned. Each row class holds ten columns, including two integer arrays read
 * by QueryIntArrayS and one bonus id/count pair. All ten columns load through Initialize on the
 * first property read, and later reads return the cached fields while m_Initialized stays true.
 */
using System;
using ETModel;
namespace ETHotfix
{
	/// <summary>
	/// Category for the unnumbered shop table; its ConfigFile path has no numeric suffix, unlike
	/// the categories that follow.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeShopConfigCategory : ThemeConfigCategory
	{
		/// <summary>
		/// Null until EndInit has run on an instance, so code that reads it earlier gets null
		/// rather than a partly set up category.
		/// </summary>
		public static ThemeShopConfigCategory Instance;

		public override Type ConfigType
		{
			get
			{
				// Must name the row class below; each numbered category returns its own row type
				// the same way.
				return typeof(ThemeShopConfig);
			}
		}

		public override string ConfigFile
		{
			get
			{
				// Every shop category uses this Theme/ prefix and differs only in the suffix after
				// ThemeShopConfig.
				return "Theme/ThemeShopConfig";
			}
		}

		public override void EndInit()
		{
			// The base step comes first, so Instance is assigned only once base.EndInit has
			// returned; an exception there leaves Instance unchanged.
			base.EndInit();
			Instance = this;
		}
    }

	/// <summary>
	/// One row of the shop table. Group, Reset, Icon, CostItems and CostNums override ThemeConfig
	/// members alongside Loops, No and Cond, while BonusId1 and BonusNum1 are declared only on this
	/// class.
	/// </summary>
	public class ThemeShopConfig: ThemeConfig
	{
		protected int m_Loops;
		protected int m_No;
		protected int m_Group;
		protected int m_Reset;
		protected int m_Cond;
		protected string m_Icon;
		/// <summary>
		/// CostItems and CostNums are separate arrays filled by separate queries, and nothing in
		/// this class compares their lengths, so matching entries by index relies on the data
		/// keeping them aligned.
		/// </summary>
		protected int[] m_CostItems;
		protected int[] m_CostNums;
		/// <summary>
		/// Unlike the shape-forge rows with their four slots, each shop row carries a single bonus
		/// id/count pair.
		/// </summary>
		protected int m_BonusId1;
		protected int m_BonusNum1;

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

		public override int Group
		{
			get
			{
				Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}

		public override int Reset
		{
			get
			{
				Initialize();
				return m_Reset;
			}
			protected set
			{
				m_Reset = value;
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

		public override string Icon
		{
			get
			{
				Initialize();
				return m_Icon;
			}
			protected set
			{
				m_Icon = value;
			}
		}

		/// <summary>
		/// Returns the array held in m_CostItems itself, so changing an element through the result
		/// changes what every later reader of this row sees.
		/// </summary>
		public override int[] CostItems
		{
			get
			{
				Initialize();
				return m_CostItems;
			}
			protected set
			{
				m_CostItems = value;
			}
		}

		public override int[] CostNums
		{
			get
			{
				Initialize();
				return m_CostNums;
			}
			protected set
			{
				m_CostNums = value;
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


		/// <summary>
		/// m_HasBonus is set here, before and independently of the lazy column load.
		/// </summary>
		public ThemeShopConfig()
		{
			m_HasBonus = true;
		}

		/// <summary>
		/// Example: for a new row whose Icon is read first, this runs the ten queries from Loops
		/// through BonusNum1 and stores each result; a later read of CostNums calls Initialize
		/// again, which stops at the guard once m_Initialized is true and leaves the stored array
		/// as it was.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Group = QueryInt("Group");
			Reset = QueryInt("Reset");
			Cond = QueryInt("Cond");
			Icon = QueryString("Icon");
			// The two cost columns use QueryIntArrayS and the rest use QueryInt or QueryString;
			// each query method matches the declared type of the property it fills.
			CostItems = QueryIntArrayS("CostItems");
			CostNums = QueryIntArrayS("CostNums");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			// Runs after all ten fields hold their queried values, and its result is returned
			// unchanged.
			return base.Initialize();
        }
        }

	/// <summary>
	/// First of the numbered shop categories; it differs from ThemeShopConfigCategory only in its
	/// row type, file path and the static Instance it fills.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeShopConfig_1001Category : ThemeConfigCategory
	{
		public static ThemeShopConfig_1001Category Instance;

		public override Type ConfigType
		{
			get
			{
				return typeof(ThemeShopConfig_1001);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeShopConfig_1001";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			// Each numbered category has its own static Instance, so finishing 1001 leaves the
			// other shop categories' handles untouched.
			Instance = this;
		}
    }

	/// <summary>
	/// Same ten columns as ThemeShopConfig, but it derives from ThemeConfig directly, so it can be
	/// used where a ThemeConfig is expected but not where a ThemeShopConfig is.
	/// </summary>
	public class ThemeShopConfig_1001: ThemeConfig
	{
		protected int m_Loops;
		protected int m_No;
		protected int m_Group;
		protected int m_Reset;
		protected int m_Cond;
		protected string m_Icon;
		protected int[] m_CostItems;
		protected int[] m_CostNums;
		protected int m_BonusId1;
		protected int m_BonusNum1;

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

		public override int Group
		{
			get
			{
				Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}

		public override int Reset
		{
			get
			{
				Initialize();
				return m_Reset;
			}
			protected set
			{
				m_Reset = value;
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

		public override string Icon
		{
			get
			{
				Initialize();
				return m_Icon;
			}
			protected set
			{
				m_Icon = value;
			}
		}

		public override int[] CostItems
		{
			get
			{
				Initialize();
				return m_CostItems;
			}
			protected set
			{
				m_CostItems = value;
			}
		}

		public override int[] CostNums
		{
			get
			{
				Initialize();
				return m_CostNums;
			}
			protected set
			{
				m_CostNums = value;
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


		public ThemeShopConfig_1001()
		{
			m_HasBonus = true;
		}

		/// <summary>
		/// Same guard and query order as the unnumbered shop row; a change to the shop column set
		/// has to be repeated in every shop row class in this file.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Group = QueryInt("Group");
			Reset = QueryInt("Reset");
			Cond = QueryInt("Cond");
			Icon = QueryString("Icon");
			CostItems = QueryIntArrayS("CostItems");
			CostNums = QueryIntArrayS("CostNums");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			return base.Initialize();
        }
        }

	/// <summary>
	/// Category for table 1002; ConfigType and ConfigFile both carry the 1002 suffix.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeShopConfig_1002Category : ThemeConfigCategory
	{
		public static ThemeShopConfig_1002Category Instance;

		public override Type ConfigType
		{
			get
			{
				return typeof(ThemeShopConfig_1002);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeShopConfig_1002";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
    }

	/// <summary>
	/// Row type named by ThemeShopConfig_1002Category.ConfigType.
	/// </summary>
	public class ThemeShopConfig_1002: ThemeConfig
	{
		protected int m_Loops;
		protected int m_No;
		protected int m_Group;
		protected int m_Reset;
		protected int m_Cond;
		protected string m_Icon;
		protected int[] m_CostItems;
		protected int[] m_CostNums;
		protected int m_BonusId1;
		protected int m_BonusNum1;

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

		public override int Group
		{
			get
			{
				Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}

		public override int Reset
		{
			get
			{
				Initialize();
				return m_Reset;
			}
			protected set
			{
				m_Reset = value;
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

		public override string Icon
		{
			get
			{
				Initialize();
				return m_Icon;
			}
			protected set
			{
				m_Icon = value;
			}
		}

		public override int[] CostItems
		{
			get
			{
				Initialize();
				return m_CostItems;
			}
			protected set
			{
				m_CostItems = value;
			}
		}

		public override int[] CostNums
		{
			get
			{
				Initialize();
				return m_CostNums;
			}
			protected set
			{
				m_CostNums = value;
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


		/// <summary>
		/// As in the other shop rows, the bonus flag is set at construction, not in Initialize.
		/// </summary>
		public ThemeShopConfig_1002()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Group = QueryInt("Group");
			Reset = QueryInt("Reset");
			Cond = QueryInt("Cond");
			Icon = QueryString("Icon");
			CostItems = QueryIntArrayS("CostItems");
			CostNums = QueryIntArrayS("CostNums");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			return base.Initialize();
        }
        }

	/// <summary>
	/// Category for table 1003, following the same pattern as 1001 and 1002.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeShopConfig_1003Category : ThemeConfigCategory
	{
		public static ThemeShopConfig_1003Category Instance;

		public override Type ConfigType
		{
			get
			{
				return typeof(ThemeShopConfig_1003);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeShopConfig_1003";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
    }

	public class ThemeShopConfig_1003: ThemeConfig
	{
		protected int m_Loops;
		protected int m_No;
		protected int m_Group;
		protected int m_Reset;
		protected int m_Cond;
		protected string m_Icon;
		protected int[] m_CostItems;
		protected int[] m_CostNums;
		protected int m_BonusId1;
		protected int m_BonusNum1;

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

		public override int Group
		{
			get
			{
				Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}

		public override int Reset
		{
			get
			{
				Initialize();
				return m_Reset;
			}
			protected set
			{
				m_Reset = value;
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

		public override string Icon
		{
			get
			{
				Initialize();
				return m_Icon;
			}
			protected set
			{
				m_Icon = value;
			}
		}

		public override int[] CostItems
		{
			get
			{
				Initialize();
				return m_CostItems;
			}
			protected set
			{
				m_CostItems = value;
			}
		}

		public override int[] CostNums
		{
			get
			{
				Initialize();
				return m_CostNums;
			}
			protected set
			{
				m_CostNums = value;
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


		public ThemeShopConfig_1003()
		{
			m_HasBonus = true;
		}

		/// <summary>
		/// A second call once m_Initialized is true returns false and re-queries nothing, so fields
		/// set earlier are not overwritten.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Group = QueryInt("Group");
			Reset = QueryInt("Reset");
			Cond = QueryInt("Cond");
			Icon = QueryString("Icon");
			CostItems = QueryIntArrayS("CostItems");
			CostNums = QueryIntArrayS("CostNums");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			return base.Initialize();
        }
        }

	/// <summary>
	/// Category for table 1011; its row type and path use the same 1011 suffix.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeShopConfig_1011Category : ThemeConfigCategory
	{
		public static ThemeShopConfig_1011Category Instance;

		public override Type ConfigType
		{
			get
			{
				return typeof(ThemeShopConfig_1011);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeShopConfig_1011";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			// Last step of EndInit; ThemeShopConfig_1011Category.Instance is not assigned anywhere
			// else in this file.
			Instance = this;
		}
    }

	/// <summary>
	/// Row type for table 1011, with the same ten lazily loaded columns.
	/// </summary>
	public class ThemeShopConfig_1011: ThemeConfig
	{
		protected int m_Loops;
		protected int m_No;
		protected int m_Group;
		protected int m_Reset;
		protected int m_Cond;
		protected string m_Icon;
		protected int[] m_CostItems;
		protected int[] m_CostNums;
		protected int m_BonusId1;
		protected int m_BonusNum1;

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

		public override int Group
		{
			get
			{
				Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}

		public override int Reset
		{
			get
			{
				Initialize();
				return m_Reset;
			}
			protected set
			{
				m_Reset = value;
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

		public override string Icon
		{
			get
			{
				Initialize();
				return m_Icon;
			}
			protected set
			{
				m_Icon = value;
			}
		}

		public override int[] CostItems
		{
			get
			{
				Initialize();
				return m_CostItems;
			}
			protected set
			{
				m_CostItems = value;
			}
		}

		public override int[] CostNums
		{
			get
			{
				Initialize();
				return m_CostNums;
			}
			protected set
			{
				m_CostNums = value;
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


		public ThemeShopConfig_1011()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Group = QueryInt("Group");
			Reset = QueryInt("Reset");
			Cond = QueryInt("Cond");
			Icon = QueryString("Icon");
			CostItems = QueryIntArrayS("CostItems");
			CostNums = QueryIntArrayS("CostNums");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			return base.Initialize();
        }
        }

	/// <summary>
	/// Category for table 1012; only its type, path and Instance differ from the categories above.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeShopConfig_1012Category : ThemeConfigCategory
	{
		public static ThemeShopConfig_1012Category Instance;

		public override Type ConfigType
		{
			get
			{
				return typeof(ThemeShopConfig_1012);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeShopConfig_1012";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
    }

	public class ThemeShopConfig_1012: ThemeConfig
	{
		protected int m_Loops;
		protected int m_No;
		protected int m_Group;
		protected int m_Reset;
		protected int m_Cond;
		protected string m_Icon;
		protected int[] m_CostItems;
		protected int[] m_CostNums;
		protected int m_BonusId1;
		protected int m_BonusNum1;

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

		public override int Group
		{
			get
			{
				Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}

		public override int Reset
		{
			get
			{
				Initialize();
				return m_Reset;
			}
			protected set
			{
				m_Reset = value;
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

		public override string Icon
		{
			get
			{
				Initialize();
				return m_Icon;
			}
			protected set
			{
				m_Icon = value;
			}
		}

		public override int[] CostItems
		{
			get
			{
				Initialize();
				return m_CostItems;
			}
			protected set
			{
				m_CostItems = value;
			}
		}

		public override int[] CostNums
		{
			get
			{
				Initialize();
				return m_CostNums;
			}
			protected set
			{
				m_CostNums = value;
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


		public ThemeShopConfig_1012()
		{
			m_HasBonus = true;
		}

		/// <summary>
		/// Every getter of this row funnels into this method before returning its field, so the ten
		/// queries run before any value is handed out.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Group = QueryInt("Group");
			Reset = QueryInt("Reset");
			Cond = QueryInt("Cond");
			Icon = QueryString("Icon");
			CostItems = QueryIntArrayS("CostItems");
			CostNums = QueryIntArrayS("CostNums");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			return base.Initialize();
        }
        }

	/// <summary>
	/// Category for table 1013, built like the other numbered shop categories.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeShopConfig_1013Category : ThemeConfigCategory
	{
		public static ThemeShopConfig_1013Category Instance;

		public override Type ConfigType
		{
			get
			{
				return typeof(ThemeShopConfig_1013);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeShopConfig_1013";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
    }

	public class ThemeShopConfig_1013: ThemeConfig
	{
		protected int m_Loops;
		protected int m_No;
		protected int m_Group;
		protected int m_Reset;
		protected int m_Cond;
		protected string m_Icon;
		protected int[] m_CostItems;
		protected int[] m_CostNums;
		protected int m_BonusId1;
		protected int m_BonusNum1;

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

		public override int Group
		{
			get
			{
				Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}

		public override int Reset
		{
			get
			{
				Initialize();
				return m_Reset;
			}
			protected set
			{
				m_Reset = value;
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

		public override string Icon
		{
			get
			{
				Initialize();
				return m_Icon;
			}
			protected set
			{
				m_Icon = value;
			}
		}

		public override int[] CostItems
		{
			get
			{
				Initialize();
				return m_CostItems;
			}
			protected set
			{
				m_CostItems = value;
			}
		}

		public override int[] CostNums
		{
			get
			{
				Initialize();
				return m_CostNums;
			}
			protected set
			{
				m_CostNums = value;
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


		/// <summary>
		/// Sets the bonus flag for every 1013 row at construction time.
		/// </summary>
		public ThemeShopConfig_1013()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Group = QueryInt("Group");
			Reset = QueryInt("Reset");
			Cond = QueryInt("Cond");
			Icon = QueryString("Icon");
			CostItems = QueryIntArrayS("CostItems");
			CostNums = QueryIntArrayS("CostNums");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			return base.Initialize();
        }
        }

	/// <summary>
	/// Category for table 1014; its ConfigType names ThemeShopConfig_1014, and like the others it
	/// fills Instance only at the end of EndInit.
	/// </summary>
	[ConfigAttribute(-1073741568)]
	public class ThemeShopConfig_1014Category : ThemeConfigCategory
	{
		public static ThemeShopConfig_1014Category Instance;

		public override Type ConfigType
		{
			get
			{
				return typeof(ThemeShopConfig_1014);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeShopConfig_1014";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			// Assigned after base.EndInit returns, the same order every category in this file
			// uses.
			Instance = this;
		}
    }
}
