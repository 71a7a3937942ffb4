/*
 * Defines theme display configuration as row classes, whose values are loaded lazily from their
 * columns, and as category classes, which name a row type and a data path and publish themselves
 * through a static Instance field. Every row property getter calls Initialize before returning its
 * backing field, so the first read of any property loads all eleven columns of that row at once
 * through QueryInt or QueryIntArrayS. Initialize assigns through protected setters that only store
 * the value, so loading never re-enters a getter. Each category assigns its Instance only in
 * EndInit, after base.EndInit has run, so code that reads Instance before then sees null.
 */
using System;
using ETModel;
namespace ETHotfix
{
 	// ----------ThemeDisplay_1100----------
	public class ThemeDisplayConfig_1100 : ThemeDisplayBaseConfig
	{
		/// <summary>
		/// Sets the inherited m_HasBonus flag for every row of this type. The three
		/// BonusId/BonusNum pairs below are not overrides, so they can be read only through a
		/// ThemeDisplayConfig_1100 reference, not through the base type.
		/// </summary>
		public ThemeDisplayConfig_1100() {
			m_HasBonus = true;
		}

		/// <summary>
		/// No.
		/// </summary>
		protected int m_No;

		/// <summary>
		/// Cond.
		/// </summary>
		protected int m_Cond;

		/// <summary>
		/// UnitId.
		/// </summary>
		protected int m_UnitId;

		/// <summary>
		/// Heroes.
		/// </summary>
		protected int[] m_Heroes;

		/// <summary>
		/// Dress.
		/// </summary>
		protected int m_Dress;

		/// <summary>
		/// BonusId1.
		/// </summary>
		protected int m_BonusId1;

		/// <summary>
		/// BonusNum1.
		/// </summary>
		protected int m_BonusNum1;

		/// <summary>
		/// BonusId2.
		/// </summary>
		protected int m_BonusId2;

		/// <summary>
		/// BonusNum2.
		/// </summary>
		protected int m_BonusNum2;

		/// <summary>
		/// BonusId3.
		/// </summary>
		protected int m_BonusId3;

		/// <summary>
		/// BonusNum3.
		/// </summary>
		protected int m_BonusNum3;

		/// <summary>
		/// No
		/// </summary>
		public override int No
		{
			// Reading any property calls Initialize first, which loads the whole row. For example,
			// reading No on a fresh row fills all eleven fields, and later reads return the stored
			// values once m_Initialized is true.
			get
			{
				Initialize();
				return m_No;
			}
			// Only stores the value and does not call Initialize. This is what lets Initialize
			// assign through this setter without recursing back into loading.
			protected set
			{
				m_No = value;
			}
		}
		
		/// <summary>
		/// Cond
		/// </summary>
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
		
		/// <summary>
		/// UnitId
		/// </summary>
		public override int UnitId
		{
			get
			{
				Initialize();
				return m_UnitId;
			}
			protected set
			{
				m_UnitId = value;
			}
		}
		
		/// <summary>
		/// Heroes
		/// </summary>
		public override int[] Heroes
		{
			// Returns the stored array reference itself, so a caller that writes into its elements
			// changes what every later reader of this row's Heroes sees.
			get
			{
				Initialize();
				return m_Heroes;
			}
			protected set
			{
				m_Heroes = value;
			}
		}
		
		/// <summary>
		/// Dress
		/// </summary>
		public override int Dress
		{
			get
			{
				Initialize();
				return m_Dress;
			}
			protected set
			{
				m_Dress = value;
			}
		}
		
		/// <summary>
		/// BonusId1
		/// </summary>
		public int BonusId1
		{
			// BonusId1 and BonusNum1 form the first of three id/count slots. They load with the
			// rest of the row, so reading either one also fills the other ten fields.
			get
			{
				Initialize();
				return m_BonusId1;
			}
			// Protected, so outside code can only read bonus values. Writes come from Initialize
			// or from subclasses.
			protected set
			{
				m_BonusId1 = value;
			}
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
			protected set
			{
				m_BonusNum1 = value;
			}
		}
		
		/// <summary>
		/// BonusId2
		/// </summary>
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
		
		/// <summary>
		/// BonusNum2
		/// </summary>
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
		
		/// <summary>
		/// BonusId3
		/// </summary>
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
		
		/// <summary>
		/// BonusNum3
		/// </summary>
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
		public override bool Initialize()
		{
			// Returns false without re-reading once m_Initialized is true. This override never
			// sets the flag itself, so skipping repeat loads depends on it being set outside this
			// method.
			if (m_Initialized) return false;
			// The string literal names the column to read, so renaming the property leaves the
			// loaded column unchanged. The value goes through the protected setter and never
			// through a getter, so no nested Initialize call happens.
			No = this.QueryInt("No");
			Cond = this.QueryInt("Cond");
			UnitId = this.QueryInt("UnitId");
			// Heroes is the only array-valued column, so it is read with QueryIntArrayS rather
			// than QueryInt.
			Heroes = this.QueryIntArrayS("Heroes");
			Dress = this.QueryInt("Dress");
			// Bonus columns are read pairwise, id then count, for slots 1, 2 and 3 in turn.
			BonusId1 = this.QueryInt("BonusId1");
			BonusNum1 = this.QueryInt("BonusNum1");
			BonusId2 = this.QueryInt("BonusId2");
			BonusNum2 = this.QueryInt("BonusNum2");
			BonusId3 = this.QueryInt("BonusId3");
			BonusNum3 = this.QueryInt("BonusNum3");
			// Runs only after every field above is assigned, so base.Initialize sees this row's
			// values already in place. Its result becomes this method's result, which every getter
			// here discards.
			return base.Initialize();
		}
	}

	// ----------ThemeDisplay_1130----------
	[Config(AppType.ClientM | AppType.Robot)]
	public class ThemeDisplayConfig_1130Category : ThemeDisplayBaseConfigCategory
	{
		/// <summary>
		/// Static handle to the loaded category. It is assigned only in EndInit, so it is null
		/// before that, and if several instances run EndInit it holds the last one.
		/// </summary>
		public static ThemeDisplayConfig_1130Category Instance;
		/// <summary>
		/// Gives the row class this category creates entries for. ConfigFile below gives the data
		/// path, and both carry the 1130 suffix so the rows and the file refer to the same table.
		/// </summary>
		public override Type ConfigType { get { return typeof(ThemeDisplayConfig_1130); } }
		public override string ConfigFile { get { return "Theme/ThemeDisplayConfig_1130"; } }

		// 初始化结束时执行
		public override void EndInit()
		{
			// Calls base.EndInit before publishing, so Instance never points at a category whose
			// base end-of-initialization work has not finished.
			base.EndInit();
			Instance = this;
		}
	}

	// ----------ThemeDisplay_1130----------
	public class ThemeDisplayConfig_1130 : ThemeDisplayBaseConfig
	{
		/// <summary>
		/// Marks each 1130 row as carrying bonus data through the inherited m_HasBonus field. This
		/// happens during construction, before any column is read.
		/// </summary>
		public ThemeDisplayConfig_1130() {
			m_HasBonus = true;
		}

		/// <summary>
		/// No.
		/// </summary>
		protected int m_No;

		/// <summary>
		/// Cond.
		/// </summary>
		protected int m_Cond;

		/// <summary>
		/// UnitId.
		/// </summary>
		protected int m_UnitId;

		/// <summary>
		/// Heroes.
		/// </summary>
		protected int[] m_Heroes;

		/// <summary>
		/// Dress.
		/// </summary>
		protected int m_Dress;

		/// <summary>
		/// BonusId1.
		/// </summary>
		protected int m_BonusId1;

		/// <summary>
		/// BonusNum1.
		/// </summary>
		protected int m_BonusNum1;

		/// <summary>
		/// BonusId2.
		/// </summary>
		protected int m_BonusId2;

		/// <summary>
		/// BonusNum2.
		/// </summary>
		protected int m_BonusNum2;

		/// <summary>
		/// BonusId3.
		/// </summary>
		protected int m_BonusId3;

		/// <summary>
		/// BonusNum3.
		/// </summary>
		protected int m_BonusNum3;

		/// <summary>
		/// No
		/// </summary>
		public override int No
		{
			// The first getter call on a new row triggers the full eleven-column load, whichever
			// property it is. After that the guard in Initialize makes this a plain field read.
			get
			{
				Initialize();
				return m_No;
			}
			// Plain store with no Initialize call, which keeps the load in Initialize from
			// recursing into itself.
			protected set
			{
				m_No = value;
			}
		}
		
		/// <summary>
		/// Cond
		/// </summary>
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
		
		/// <summary>
		/// UnitId
		/// </summary>
		public override int UnitId
		{
			get
			{
				Initialize();
				return m_UnitId;
			}
			protected set
			{
				m_UnitId = value;
			}
		}
		
		/// <summary>
		/// Heroes
		/// </summary>
		public override int[] Heroes
		{
			// Hands out the same array the row holds, so element changes made by a caller persist
			// for every later read of Heroes on this row.
			get
			{
				Initialize();
				return m_Heroes;
			}
			protected set
			{
				m_Heroes = value;
			}
		}
		
		/// <summary>
		/// Dress
		/// </summary>
		public override int Dress
		{
			get
			{
				Initialize();
				return m_Dress;
			}
			protected set
			{
				m_Dress = value;
			}
		}
		
		/// <summary>
		/// BonusId1
		/// </summary>
		public int BonusId1
		{
			// First of the three bonus slots. These properties exist only on this class, so
			// reading them needs a ThemeDisplayConfig_1130 reference.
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
			protected set
			{
				m_BonusNum1 = value;
			}
		}
		
		/// <summary>
		/// BonusId2
		/// </summary>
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
		
		/// <summary>
		/// BonusNum2
		/// </summary>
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
		
		/// <summary>
		/// BonusId3
		/// </summary>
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
		
		/// <summary>
		/// BonusNum3
		/// </summary>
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
		public override bool Initialize()
		{
			// The early return avoids querying the columns again. It relies on m_Initialized being
			// set outside this override.
			if (m_Initialized) return false;
			// Each literal must equal a column name in the row data; the property name itself
			// plays no part in which column is read.
			No = this.QueryInt("No");
			Cond = this.QueryInt("Cond");
			UnitId = this.QueryInt("UnitId");
			// The only column loaded as an int array.
			Heroes = this.QueryIntArrayS("Heroes");
			Dress = this.QueryInt("Dress");
			BonusId1 = this.QueryInt("BonusId1");
			BonusNum1 = this.QueryInt("BonusNum1");
			BonusId2 = this.QueryInt("BonusId2");
			BonusNum2 = this.QueryInt("BonusNum2");
			BonusId3 = this.QueryInt("BonusId3");
			BonusNum3 = this.QueryInt("BonusNum3");
			// Base initialization runs last, after all eleven fields hold their column values.
			return base.Initialize();
		}
	}

	// ----------ThemeDisplay_1150----------
	[Config(AppType.ClientM | AppType.Robot)]
	public class ThemeDisplayConfig_1150Category : ThemeDisplayBaseConfigCategory
	{
		/// <summary>
		/// Null until EndInit assigns this category to it.
		/// </summary>
		public static ThemeDisplayConfig_1150Category Instance;
		/// <summary>
		/// Type of the rows this category holds. It is paired with the
		/// Theme/ThemeDisplayConfig_1150 path on the next line.
		/// </summary>
		public override Type ConfigType { get { return typeof(ThemeDisplayConfig_1150); } }
		public override string ConfigFile { get { return "Theme/ThemeDisplayConfig_1150"; } }

		// 初始化结束时执行
		public override void EndInit()
		{
			// Base end-of-initialization work comes first, and the static Instance is assigned
			// only afterwards.
			base.EndInit();
			Instance = this;
		}
	}

	// ----------ThemeDisplay_1150----------
	public class ThemeDisplayConfig_1150 : ThemeDisplayBaseConfig
	{
		/// <summary>
		/// Sets the inherited bonus flag to true for all 1150 rows.
		/// </summary>
		public ThemeDisplayConfig_1150() {
			m_HasBonus = true;
		}

		/// <summary>
		/// No.
		/// </summary>
		protected int m_No;

		/// <summary>
		/// Cond.
		/// </summary>
		protected int m_Cond;

		/// <summary>
		/// UnitId.
		/// </summary>
		protected int m_UnitId;

		/// <summary>
		/// Heroes.
		/// </summary>
		protected int[] m_Heroes;

		/// <summary>
		/// Dress.
		/// </summary>
		protected int m_Dress;

		/// <summary>
		/// BonusId1.
		/// </summary>
		protected int m_BonusId1;

		/// <summary>
		/// BonusNum1.
		/// </summary>
		protected int m_BonusNum1;

		/// <summary>
		/// BonusId2.
		/// </summary>
		protected int m_BonusId2;

		/// <summary>
		/// BonusNum2.
		/// </summary>
		protected int m_BonusNum2;

		/// <summary>
		/// BonusId3.
		/// </summary>
		protected int m_BonusId3;

		/// <summary>
		/// BonusNum3.
		/// </summary>
		protected int m_BonusNum3;

		/// <summary>
		/// No
		/// </summary>
		public override int No
		{
			// Forces the whole row to load on first access. For example, if BonusNum2 is read
			// first and No second, the second read performs no queries while m_Initialized is
			// true.
			get
			{
				Initialize();
				return m_No;
			}
			// Setter used by Initialize. It does not call Initialize, so assigning during loading
			// cannot loop.
			protected set
			{
				m_No = value;
			}
		}
		
		/// <summary>
		/// Cond
		/// </summary>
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
		
		/// <summary>
		/// UnitId
		/// </summary>
		public override int UnitId
		{
			get
			{
				Initialize();
				return m_UnitId;
			}
			protected set
			{
				m_UnitId = value;
			}
		}
		
		/// <summary>
		/// Heroes
		/// </summary>
		public override int[] Heroes
		{
			// Returns the row's own array, not a fresh one, so in-place edits by callers are
			// visible to later readers.
			get
			{
				Initialize();
				return m_Heroes;
			}
			protected set
			{
				m_Heroes = value;
			}
		}
		
		/// <summary>
		/// Dress
		/// </summary>
		public override int Dress
		{
			get
			{
				Initialize();
				return m_Dress;
			}
			protected set
			{
				m_Dress = value;
			}
		}
		
		/// <summary>
		/// BonusId1
		/// </summary>
		public int BonusId1
		{
			// BonusId1 through BonusNum3 are declared here without override and so are reached
			// only through the concrete 1150 type.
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
			protected set
			{
				m_BonusNum1 = value;
			}
		}
		
		/// <summary>
		/// BonusId2
		/// </summary>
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
		
		/// <summary>
		/// BonusNum2
		/// </summary>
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
		
		/// <summary>
		/// BonusId3
		/// </summary>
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
		
		/// <summary>
		/// BonusNum3
		/// </summary>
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
		public override bool Initialize()
		{
			// Skips the column reads once the row is marked initialized. The mark is not set in
			// this method.
			if (m_Initialized) return false;
			No = this.QueryInt("No");
			Cond = this.QueryInt("Cond");
			UnitId = this.QueryInt("UnitId");
			// Uses the array reader because Heroes holds several ints rather than one.
			Heroes = this.QueryIntArrayS("Heroes");
			Dress = this.QueryInt("Dress");
			BonusId1 = this.QueryInt("BonusId1");
			BonusNum1 = this.QueryInt("BonusNum1");
			BonusId2 = this.QueryInt("BonusId2");
			BonusNum2 = this.QueryInt("BonusNum2");
			BonusId3 = this.QueryInt("BonusId3");
			BonusNum3 = this.QueryInt("BonusNum3");
			// Called after all assignments, and its return value is passed straight back to the
			// caller.
			return base.Initialize();
		}
	}

	// ----------ThemeDisplay_1190----------
	[Config(AppType.ClientM | AppType.Robot)]
	public class ThemeDisplayConfig_1190Category : ThemeDisplayBaseConfigCategory
	{
		/// <summary>
		/// Published by EndInit below. Reading it earlier gives null.
		/// </summary>
		public static ThemeDisplayConfig_1190Category Instance;
		public override Type ConfigType { get { return typeof(ThemeDisplayConfig_1190); } }
		/// <summary>
		/// Relative path for the 1190 table. Its suffix matches the row type named on the line
		/// above.
		/// </summary>
		public override string ConfigFile { get { return "Theme/ThemeDisplayConfig_1190"; } }

		// 初始化结束时执行
		public override void EndInit()
		{
			// Must stay before the Instance assignment so that Instance only refers to a fully
			// ended category.
			base.EndInit();
			Instance = this;
		}
	}

	// ----------ThemeDisplay_1190----------
	public class ThemeDisplayConfig_1190 : ThemeDisplayBaseConfig
	{
		/// <summary>
		/// Rows of this table carry bonus data, so the inherited m_HasBonus flag is set on
		/// construction.
		/// </summary>
		public ThemeDisplayConfig_1190() {
			m_HasBonus = true;
		}

		/// <summary>
		/// No.
		/// </summary>
		protected int m_No;

		/// <summary>
		/// Cond.
		/// </summary>
		protected int m_Cond;

		/// <summary>
		/// UnitId.
		/// </summary>
		protected int m_UnitId;

		/// <summary>
		/// Heroes.
		/// </summary>
		protected int[] m_Heroes;

		/// <summary>
		/// Dress.
		/// </summary>
		protected int m_Dress;

		/// <summary>
		/// BonusId1.
		/// </summary>
		protected int m_BonusId1;

		/// <summary>
		/// BonusNum1.
		/// </summary>
		protected int m_BonusNum1;

		/// <summary>
		/// BonusId2.
		/// </summary>
		protected int m_BonusId2;

		/// <summary>
		/// BonusNum2.
		/// </summary>
		protected int m_BonusNum2;

		/// <summary>
		/// BonusId3.
		/// </summary>
		protected int m_BonusId3;

		/// <summary>
		/// BonusNum3.
		/// </summary>
		protected int m_BonusNum3;

		/// <summary>
		/// No
		/// </summary>
		public override int No
		{
			// All getters share one loading step, so any first read populates the other ten fields
			// too.
			get
			{
				Initialize();
				return m_No;
			}
			// Assignment-only setter. Keeping Initialize out of it avoids re-entering the load
			// from inside the load.
			protected set
			{
				m_No = value;
			}
		}
		
		/// <summary>
		/// Cond
		/// </summary>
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
		
		/// <summary>
		/// UnitId
		/// </summary>
		public override int UnitId
		{
			get
			{
				Initialize();
				return m_UnitId;
			}
			protected set
			{
				m_UnitId = value;
			}
		}
		
		/// <summary>
		/// Heroes
		/// </summary>
		public override int[] Heroes
		{
			// The getter exposes the stored array directly, and changes to its elements are kept
			// on the row.
			get
			{
				Initialize();
				return m_Heroes;
			}
			protected set
			{
				m_Heroes = value;
			}
		}
		
		/// <summary>
		/// Dress
		/// </summary>
		public override int Dress
		{
			get
			{
				Initialize();
				return m_Dress;
			}
			protected set
			{
				m_Dress = value;
			}
		}
		
		/// <summary>
		/// BonusId1
		/// </summary>
		public int BonusId1
		{
			// Bonus slot values read with the rest of the row. Ids and counts sit in separate
			// properties per slot.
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
			protected set
			{
				m_BonusNum1 = value;
			}
		}
		
		/// <summary>
		/// BonusId2
		/// </summary>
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
		
		/// <summary>
		/// BonusNum2
		/// </summary>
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
		
		/// <summary>
		/// BonusId3
		/// </summary>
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
		
		/// <summary>
		/// BonusNum3
		/// </summary>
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
		public override bool Initialize()
		{
			// Prevents a second round of queries once the row is initialized. The flag is not
			// assigned in this override.
			if (m_Initialized) return false;
			// Column names are given as string literals, so the loaded column does not follow a
			// property rename.
			No = this.QueryInt("No");
			Cond = this.QueryInt("Cond");
			UnitId = this.QueryInt("UnitId");
			Heroes = this.QueryIntArrayS("Heroes");
			Dress = this.QueryInt("Dress");
			BonusId1 = this.QueryInt("BonusId1");
			BonusNum1 = this.QueryInt("BonusNum1");
			BonusId2 = this.QueryInt("BonusId2");
			BonusNum2 = this.QueryInt("BonusNum2");
			BonusId3 = this.QueryInt("BonusId3");
			BonusNum3 = this.QueryInt("BonusNum3");
			// Runs after every field is set, and its result is returned unchanged.
			return base.Initialize();
		}
	}

	// ----------ThemeDisplay_1230----------
	[Config(AppType.ClientM | AppType.Robot)]
	public class ThemeDisplayConfig_1230Category : ThemeDisplayBaseConfigCategory
	{
		/// <summary>
		/// Static reference to the 1230 category. It is null until EndInit runs and is overwritten
		/// if EndInit runs again on another instance.
		/// </summary>
		public static ThemeDisplayConfig_1230Category Instance;
		public override Type ConfigType { get { return typeof(ThemeDisplayConfig_1230); } }
		/// <summary>
		/// Data path for rows of type ThemeDisplayConfig_1230.
		/// </summary>
		public override string ConfigFile { get { return "Theme/ThemeDisplayConfig_1230"; } }

		// 初始化结束时执行
		public override void EndInit()
		{
			// base.EndInit comes first, so the category is complete before it becomes reachable
			// through Instance.
			base.EndInit();
			Instance = this;
		}
	}

	// ----------ThemeDisplay_1230----------
	public class ThemeDisplayConfig_1230 : ThemeDisplayBaseConfig
	{
		/// <summary>
		/// Constructor sets the inherited m_HasBonus flag. No column data is read at this point.
		/// </summary>
		public ThemeDisplayConfig_1230() {
			m_HasBonus = true;
		}

		/// <summary>
		/// No.
		/// </summary>
		protected int m_No;

		/// <summary>
		/// Cond.
		/// </summary>
		protected int m_Cond;

		/// <summary>
		/// UnitId.
		/// </summary>
		protected int m_UnitId;

		/// <summary>
		/// Heroes.
		/// </summary>
		protected int[] m_Heroes;

		/// <summary>
		/// Dress.
		/// </summary>
		protected int m_Dress;

		/// <summary>
		/// BonusId1.
		/// </summary>
		protected int m_BonusId1;

		/// <summary>
		/// BonusNum1.
		/// </summary>
		protected int m_BonusNum1;

		/// <summary>
		/// BonusId2.
		/// </summary>
		protected int m_BonusId2;

		/// <summary>
		/// BonusNum2.
		/// </summary>
		protected int m_BonusNum2;

		/// <summary>
		/// BonusId3.
		/// </summary>
		protected int m_BonusId3;

		/// <summary>
		/// BonusNum3.
		/// </summary>
		protected int m_BonusNum3;

		/// <summary>
		/// No
		/// </summary>
		public override int No
		{
			// Lazy load: the first property read of any kind calls Initialize and fills all eleven
			// fields, and later reads rely on the m_Initialized guard.
			get
			{
				Initialize();
				return m_No;
			}
			// Stores only. Initialize can call it while loading without triggering another load.
			protected set
			{
				m_No = value;
			}
		}
		
		/// <summary>
		/// Cond
		/// </summary>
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
		
		/// <summary>
		/// UnitId
		/// </summary>
		public override int UnitId
		{
			get
			{
				Initialize();
				return m_UnitId;
			}
			protected set
			{
				m_UnitId = value;
			}
		}
		
		/// <summary>
		/// Heroes
		/// </summary>
		public override int[] Heroes
		{
			// The returned array is the row's own instance, so writing into it changes the row for
			// everyone.
			get
			{
				Initialize();
				return m_Heroes;
			}
			protected set
			{
				m_Heroes = value;
			}
		}
		
		/// <summary>
		/// Dress
		/// </summary>
		public override int Dress
		{
			get
			{
				Initialize();
				return m_Dress;
			}
			protected set
			{
				m_Dress = value;
			}
		}
		
		/// <summary>
		/// BonusId1
		/// </summary>
		public int BonusId1
		{
			// First bonus slot. The slots are numbered 1 to 3, and each has an id and a count.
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
			protected set
			{
				m_BonusNum1 = value;
			}
		}
		
		/// <summary>
		/// BonusId2
		/// </summary>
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
		
		/// <summary>
		/// BonusNum2
		/// </summary>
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
		
		/// <summary>
		/// BonusId3
		/// </summary>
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
		
		/// <summary>
		/// BonusNum3
		/// </summary>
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
		public override bool Initialize()
		{
			// Loading is skipped when m_Initialized is already true. That flag is set outside this
			// method.
			if (m_Initialized) return false;
			No = this.QueryInt("No");
			Cond = this.QueryInt("Cond");
			UnitId = this.QueryInt("UnitId");
			// Array column read with QueryIntArrayS, unlike the ten int columns.
			Heroes = this.QueryIntArrayS("Heroes");
			Dress = this.QueryInt("Dress");
			BonusId1 = this.QueryInt("BonusId1");
			BonusNum1 = this.QueryInt("BonusNum1");
			BonusId2 = this.QueryInt("BonusId2");
			BonusNum2 = this.QueryInt("BonusNum2");
			BonusId3 = this.QueryInt("BonusId3");
			BonusNum3 = this.QueryInt("BonusNum3");
			// Base initialization follows the eleven assignments, and its result is returned.
			return base.Initialize();
		}
	}

	// ----------ThemeDisplay_1250----------
	[Config(AppType.ClientM | AppType.Robot)]
	public class ThemeDisplayConfig_1250Category : ThemeDisplayBaseConfigCategory
	{
		/// <summary>
		/// Category singleton field, assigned only at the end of EndInit.
		/// </summary>
		public static ThemeDisplayConfig_1250Category Instance;
		/// <summary>
		/// Row type for this category. It shares the 1250 suffix with the file path below.
		/// </summary>
		public override Type ConfigType { get { return typeof(ThemeDisplayConfig_1250); } }
		public override string ConfigFile { get { return "Theme/ThemeDisplayConfig_1250"; } }

		// 初始化结束时执行
		public override void EndInit()
		{
			// Keeps the base end-of-initialization step ahead of publishing Instance.
			base.EndInit();
			Instance = this;
		}
	}

	// ----------ThemeDisplay_1250----------
	public class ThemeDisplayConfig_1250 : ThemeDisplayBaseConfig
	{
		/// <summary>
		/// Sets the bonus flag for every 1250 row at construction, before loading.
		/// </summary>
		public ThemeDisplayConfig_1250() {
			m_HasBonus = true;
		}

		/// <summary>
		/// No.
		/// </summary>
		protected int m_No;

		/// <summary>
		/// Cond.
		/// </summary>
		protected int m_Cond;

		/// <summary>
		/// UnitId.
		/// </summary>
		protected int m_UnitId;

		/// <summary>
		/// Heroes.
		/// </summary>
		protected int[] m_Heroes;

		/// <summary>
		/// Dress.
		/// </summary>
		protected int m_Dress;

		/// <summary>
		/// BonusId1.
		/// </summary>
		protected int m_BonusId1;

		/// <summary>
		/// BonusNum1.
		/// </summary>
		protected int m_BonusNum1;

		/// <summary>
		/// BonusId2.
		/// </summary>
		protected int m_BonusId2;

		/// <summary>
		/// BonusNum2.
		/// </summary>
		protected int m_BonusNum2;

		/// <summary>
		/// BonusId3.
		/// </summary>
		protected int m_BonusId3;

		/// <summary>
		/// BonusNum3.
		/// </summary>
		protected int m_BonusNum3;

		/// <summary>
		/// No
		/// </summary>
		public override int No
		{
			// Triggers Initialize, so reading No first still loads Cond, Heroes and every bonus
			// field in the same call.
			get
			{
				Initialize();
				return m_No;
			}
			// Does not load anything, which is why Initialize can safely assign through it.
			protected set
			{
				m_No = value;
			}
		}
		
		/// <summary>
		/// Cond
		/// </summary>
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
		
		/// <summary>
		/// UnitId
		/// </summary>
		public override int UnitId
		{
			get
			{
				Initialize();
				return m_UnitId;
			}
			protected set
			{
				m_UnitId = value;
			}
		}
		
		/// <summary>
		/// Heroes
		/// </summary>
		public override int[] Heroes
		{
			// Exposes the stored array directly, without copying it in this getter.
			get
			{
				Initialize();
				return m_Heroes;
			}
			protected set
			{
				m_Heroes = value;
			}
		}
		
		/// <summary>
		/// Dress
		/// </summary>
		public override int Dress
		{
			get
			{
				Initialize();
				return m_Dress;
			}
			protected set
			{
				m_Dress = value;
			}
		}
		
		/// <summary>
		/// BonusId1
		/// </summary>
		public int BonusId1
		{
			// Bonus properties are specific to this class and are not part of the base overrides.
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
			protected set
			{
				m_BonusNum1 = value;
			}
		}
		
		/// <summary>
		/// BonusId2
		/// </summary>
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
		
		/// <summary>
		/// BonusNum2
		/// </summary>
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
		
		/// <summary>
		/// BonusId3
		/// </summary>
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
		
		/// <summary>
		/// BonusNum3
		/// </summary>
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
		public override bool Initialize()
		{
			// Returns false and reads nothing when the row is already marked initialized.
			if (m_Initialized) return false;
			No = this.QueryInt("No");
			Cond = this.QueryInt("Cond");
			UnitId = this.QueryInt("UnitId");
			// The only array field, read from the Heroes column.
			Heroes = this.QueryIntArrayS("Heroes");
			Dress = this.QueryInt("Dress");
			BonusId1 = this.QueryInt("BonusId1");
			BonusNum1 = this.QueryInt("BonusNum1");
			BonusId2 = this.QueryInt("BonusId2");
			BonusNum2 = this.QueryInt("BonusNum2");
			BonusId3 = this.QueryInt("BonusId3");
			BonusNum3 = this.QueryInt("BonusNum3");
			// Called last, so base code sees all fields filled. Its result is returned.
			return base.Initialize();
		}
	}

	// ----------ThemeDisplay_4000----------
	[Config(AppType.ClientM | AppType.Robot)]
	public class ThemeDisplayConfig_4000Category : ThemeDisplayBaseConfigCategory
	{
		/// <summary>
		/// Set to this category once EndInit completes, and null before that.
		/// </summary>
		public static ThemeDisplayConfig_4000Category Instance;
		public override Type ConfigType { get { return typeof(ThemeDisplayConfig_4000); } }
		/// <summary>
		/// Path of the 4000 table, matching the row type on the line above.
		/// </summary>
		public override string ConfigFile { get { return "Theme/ThemeDisplayConfig_4000"; } }

		// 初始化结束时执行
		public override void EndInit()
		{
			// base.EndInit runs before Instance is assigned, so the order of these two lines
			// matters.
			base.EndInit();
			Instance = this;
		}
	}

	// ----------ThemeDisplay_4000----------
	public class ThemeDisplayConfig_4000 : ThemeDisplayBaseConfig
	{
		/// <summary>
		/// Sets the inherited bonus flag for all 4000 rows.
		/// </summary>
		public ThemeDisplayConfig_4000() {
			m_HasBonus = true;
		}

		/// <summary>
		/// No.
		/// </summary>
		protected int m_No;

		/// <summary>
		/// Cond.
		/// </summary>
		protected int m_Cond;

		/// <summary>
		/// UnitId.
		/// </summary>
		protected int m_UnitId;

		/// <summary>
		/// Heroes.
		/// </summary>
		protected int[] m_Heroes;

		/// <summary>
		/// Dress.
		/// </summary>
		protected int m_Dress;

		/// <summary>
		/// BonusId1.
		/// </summary>
		protected int m_BonusId1;

		/// <summary>
		/// BonusNum1.
		/// </summary>
		protected int m_BonusNum1;

		/// <summary>
		/// BonusId2.
		/// </summary>
		protected int m_BonusId2;

		/// <summary>
		/// BonusNum2.
		/// </summary>
		protected int m_BonusNum2;

		/// <summary>
		/// BonusId3.
		/// </summary>
		protected int m_BonusId3;

		/// <summary>
		/// BonusNum3.
		/// </summary>
		protected int m_BonusNum3;

		/// <summary>
		/// No
		/// </summary>
		public override int No
		{
			// Same lazy pattern: the first read loads all eleven fields, and later reads return
			// the stored values.
			get
			{
				Initialize();
				return m_No;
			}
			// A plain store, so loading through it cannot recurse.
			protected set
			{
				m_No = value;
			}
		}
		
		/// <summary>
		/// Cond
		/// </summary>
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
		
		/// <summary>
		/// UnitId
		/// </summary>
		public override int UnitId
		{
			get
			{
				Initialize();
				return m_UnitId;
			}
			protected set
			{
				m_UnitId = value;
			}
		}
		
		/// <summary>
		/// Heroes
		/// </summary>
		public override int[] Heroes
		{
			// Callers receive the row's array reference, and element edits persist.
			get
			{
				Initialize();
				return m_Heroes;
			}
			protected set
			{
				m_Heroes = value;
			}
		}
		
		/// <summary>
		/// Dress
		/// </summary>
		public override int Dress
		{
			get
			{
				Initialize();
				return m_Dress;
			}
			protected set
			{
				m_Dress = value;
			}
		}
		
		/// <summary>
		/// BonusId1
		/// </summary>
		public int BonusId1
		{
			// Bonus slot 1, reachable only through the ThemeDisplayConfig_4000 type.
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
			protected set
			{
				m_BonusNum1 = value;
			}
		}
		
		/// <summary>
		/// BonusId2
		/// </summary>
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
		
		/// <summary>
		/// BonusNum2
		/// </summary>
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
		
		/// <summary>
		/// BonusId3
		/// </summary>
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
		
		/// <summary>
		/// BonusNum3
		/// </summary>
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
		public override bool Initialize()
		{
			// Guard against reloading. The flag is set outside this override.
			if (m_Initialized) return false;
			No = this.QueryInt("No");
			Cond = this.QueryInt("Cond");
			UnitId = this.QueryInt("UnitId");
			// Multi-value column read as an int array.
			Heroes = this.QueryIntArrayS("Heroes");
			Dress = this.QueryInt("Dress");
			BonusId1 = this.QueryInt("BonusId1");
			BonusNum1 = this.QueryInt("BonusNum1");
			BonusId2 = this.QueryInt("BonusId2");
			BonusNum2 = this.QueryInt("BonusNum2");
			BonusId3 = this.QueryInt("BonusId3");
			BonusNum3 = this.QueryInt("BonusNum3");
			// Finishes with base.Initialize after the eleven column reads and returns its result.
			return base.Initialize();
		}
	}

	// ----------ThemeDisplay_4020----------
	[Config(AppType.ClientM | AppType.Robot)]
	public class ThemeDisplayConfig_4020Category : ThemeDisplayBaseConfigCategory
	{
		/// <summary>
		/// Assigned only in EndInit, so it is null before the category finishes initializing.
		/// </summary>
		public static ThemeDisplayConfig_4020Category Instance;
		public override Type ConfigType { get { return typeof(ThemeDisplayConfig_4020); } }
		/// <summary>
		/// Data path for rows of type ThemeDisplayConfig_4020.
		/// </summary>
		public override string ConfigFile { get { return "Theme/ThemeDisplayConfig_4020"; } }

		// 初始化结束时执行
		public override void EndInit()
		{
			// Base work first, then the static Instance is published.
			base.EndInit();
			Instance = this;
		}
	}

	// ----------ThemeDisplay_4020----------
	public class ThemeDisplayConfig_4020 : ThemeDisplayBaseConfig
	{
		/// <summary>
		/// Constructor marks 4020 rows as having bonus data.
		/// </summary>
		public ThemeDisplayConfig_4020() {
			m_HasBonus = true;
		}

		/// <summary>
		/// No.
		/// </summary>
		protected int m_No;

		/// <summary>
		/// Cond.
		/// </summary>
		protected int m_Cond;

		/// <summary>
		/// UnitId.
		/// </summary>
		protected int m_UnitId;

		/// <summary>
		/// Heroes.
		/// </summary>
		protected int[] m_Heroes;

		/// <summary>
		/// Dress.
		/// </summary>
		protected int m_Dress;

		/// <summary>
		/// BonusId1.
		/// </summary>
		protected int m_BonusId1;

		/// <summary>
		/// BonusNum1.
		/// </summary>
		protected int m_BonusNum1;

		/// <summary>
		/// BonusId2.
		/// </summary>
		protected int m_BonusId2;

		/// <summary>
		/// BonusNum2.
		/// </summary>
		protected int m_BonusNum2;

		/// <summary>
		/// BonusId3.
		/// </summary>
		protected int m_BonusId3;

		/// <summary>
		/// BonusNum3.
		/// </summary>
		protected int m_BonusNum3;

		/// <summary>
		/// No
		/// </summary>
		public override int No
		{
			// Any first property read runs Initialize for the whole row.
			get
			{
				Initialize();
				return m_No;
			}
			// Store-only setter used during loading.
			protected set
			{
				m_No = value;
			}
		}
		
		/// <summary>
		/// Cond
		/// </summary>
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
		
		/// <summary>
		/// UnitId
		/// </summary>
		public override int UnitId
		{
			get
			{
				Initialize();
				return m_UnitId;
			}
			protected set
			{
				m_UnitId = value;
			}
		}
		
		/// <summary>
		/// Heroes
		/// </summary>
		public override int[] Heroes
		{
			// Returns the row's own array, so in-place changes by callers affect later reads.
			get
			{
				Initialize();
				return m_Heroes;
			}
			protected set
			{
				m_Heroes = value;
			}
		}
		
		/// <summary>
		/// Dress
		/// </summary>
		public override int Dress
		{
			get
			{
				Initialize();
				return m_Dress;
			}
			protected set
			{
				m_Dress = value;
			}
		}
		
		/// <summary>
		/// BonusId1
		/// </summary>
		public int BonusId1
		{
			// First of three bonus id/count slots, read only through the concrete 4020 type.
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
			protected set
			{
				m_BonusNum1 = value;
			}
		}
		
		/// <summary>
		/// BonusId2
		/// </summary>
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
		
		/// <summary>
		/// BonusNum2
		/// </summary>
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
		
		/// <summary>
		/// BonusId3
		/// </summary>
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
		
		/// <summary>
		/// BonusNum3
		/// </summary>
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
		public override bool Initialize()
		{
			// Skips loading when the row is already marked initialized.
			if (m_Initialized) return false;
			No = this.QueryInt("No");
			Cond = this.QueryInt("Cond");
			UnitId = this.QueryInt("UnitId");
			// Reads the Heroes column as an int array.
			Heroes = this.QueryIntArrayS("Heroes");
			Dress = this.QueryInt("Dress");
			BonusId1 = this.QueryInt("BonusId1");
			BonusNum1 = this.QueryInt("BonusNum1");
			BonusId2 = this.QueryInt("BonusId2");
			BonusNum2 = this.QueryInt("BonusNum2");
			BonusId3 = this.QueryInt("BonusId3");
			BonusNum3 = this.QueryInt("BonusNum3");
			// Base initialization runs after all assignments, and its result is returned.
			return base.Initialize();
		}
	}

	// ----------ThemeDisplay_4040----------
	[Config(AppType.ClientM | AppType.Robot)]
	public class ThemeDisplayConfig_4040Category : ThemeDisplayBaseConfigCategory
	{
		/// <summary>
		/// Static 4040 category handle, null until EndInit assigns it.
		/// </summary>
		public static ThemeDisplayConfig_4040Category Instance;
		public override Type ConfigType { get { return typeof(ThemeDisplayConfig_4040); } }
		/// <summary>
		/// Path of the 4040 table, paired with the row type above.
		/// </summary>
		public override string ConfigFile { get { return "Theme/ThemeDisplayConfig_4040"; } }

		// 初始化结束时执行
		public override void EndInit()
		{
			// Ensures base end-of-initialization completes before Instance is set.
			base.EndInit();
			Instance = this;
		}
	}

	// ----------ThemeDisplay_4040----------
	public class ThemeDisplayConfig_4040 : ThemeDisplayBaseConfig
	{
		/// <summary>
		/// Sets the inherited bonus flag for every 4040 row.
		/// </summary>
		public ThemeDisplayConfig_4040() {
			m_HasBonus = true;
		}

		/// <summary>
		/// No.
		/// </summary>
		protected int m_No;

		/// <summary>
		/// Cond.
		/// </summary>
		protected int m_Cond;

		/// <summary>
		/// UnitId.
		/// </summary>
		protected int m_UnitId;

		/// <summary>
		/// Heroes.
		/// </summary>
		protected int[] m_Heroes;

		/// <summary>
		/// Dress.
		/// </summary>
		protected int m_Dress;

		/// <summary>
		/// BonusId1.
		/// </summary>
		protected int m_BonusId1;

		/// <summary>
		/// BonusNum1.
		/// </summary>
		protected int m_BonusNum1;

		/// <summary>
		/// BonusId2.
		/// </summary>
		protected int m_BonusId2;

		/// <summary>
		/// BonusNum2.
		/// </summary>
		protected int m_BonusNum2;

		/// <summary>
		/// BonusId3.
		/// </summary>
		protected int m_BonusId3;

		/// <summary>
		/// BonusNum3.
		/// </summary>
		protected int m_BonusNum3;

		/// <summary>
		/// No
		/// </summary>
		public override int No
		{
			// The first read on a new row loads all eleven fields through Initialize.
			get
			{
				Initialize();
				return m_No;
			}
			// Does not call Initialize, so Initialize can use it without looping.
			protected set
			{
				m_No = value;
			}
		}
		
		/// <summary>
		/// Cond
		/// </summary>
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
		
		/// <summary>
		/// UnitId
		/// </summary>
		public override int UnitId
		{
			get
			{
				Initialize();
				return m_UnitId;
			}
			protected set
			{
				m_UnitId = value;
			}
		}
		
		/// <summary>
		/// Heroes
		/// </summary>
		public override int[] Heroes
		{
			// Shares the stored array with callers rather than handing out a separate one.
			get
			{
				Initialize();
				return m_Heroes;
			}
			protected set
			{
				m_Heroes = value;
			}
		}
		
		/// <summary>
		/// Dress
		/// </summary>
		public override int Dress
		{
			get
			{
				Initialize();
				return m_Dress;
			}
			protected set
			{
				m_Dress = value;
			}
		}
		
		/// <summary>
		/// BonusId1
		/// </summary>
		public int BonusId1
		{
			// Bonus slot 1 of 3, declared only on this row type.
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
			protected set
			{
				m_BonusNum1 = value;
			}
		}
		
		/// <summary>
		/// BonusId2
		/// </summary>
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
		
		/// <summary>
		/// BonusNum2
		/// </summary>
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
		
		/// <summary>
		/// BonusId3
		/// </summary>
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
		
		/// <summary>
		/// BonusNum3
		/// </summary>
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
		public override bool Initialize()
		{
			// Returns false without querying once m_Initialized is true.
			if (m_Initialized) return false;
			No = this.QueryInt("No");
			Cond = this.QueryInt("Cond");
			UnitId = this.QueryInt("UnitId");
			// The only array-valued column in this row.
			Heroes = this.QueryIntArrayS("Heroes");
			Dress = this.QueryInt("Dress");
			BonusId1 = this.QueryInt("BonusId1");
			BonusNum1 = this.QueryInt("BonusNum1");
			BonusId2 = this.QueryInt("BonusId2");
			BonusNum2 = this.QueryInt("BonusNum2");
			BonusId3 = this.QueryInt("BonusId3");
			BonusNum3 = this.QueryInt("BonusNum3");
			// Base initialization comes after every field is loaded, and its result is returned.
			return base.Initialize();
		}
	}

	// ----------ThemeDisplay_4060----------
	[Config(AppType.ClientM | AppType.Robot)]
	public class ThemeDisplayConfig_4060Category : ThemeDisplayBaseConfigCategory
	{
		/// <summary>
		/// Static handle to the 4060 category, assigned only when EndInit finishes.
		/// </summary>
		public static ThemeDisplayConfig_4060Category Instance;
		/// <summary>
		/// Ties this category to the ThemeDisplayConfig_4060 row type. The path on the next line
		/// carries the same suffix.
		/// </summary>
		public override Type ConfigType { get { return typeof(ThemeDisplayConfig_4060); } }
		public override string ConfigFile { get { return "Theme/ThemeDisplayConfig_4060"; } }

		// 初始化结束时执行
		public override void EndInit()
		{
			// base.EndInit must come first, so that Instance is set only on a category that has
			// completed its base end-of-initialization work.
			base.EndInit();
			Instance = this;
		}
	}
}
