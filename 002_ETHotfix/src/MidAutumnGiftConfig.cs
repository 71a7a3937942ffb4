/*
 * Registers the mid-autumn gift table and defines its row type. The category names
 * MidAutumnGiftConfig and its path, and publishes itself in Instance after base.EndInit. Each row
 * lazily reads fifteen columns the first time any getter calls Initialize: integers for Loops, No,
 * Reset, Cond and Price, strings for Name, Product and Icon, an integer array for Custom, and
 * three id/count reward slots. All values are stored through protected setters before the base
 * initializer runs.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class MidAutumnGiftConfigCategory : ThemeConfigCategory
	{
		/// <summary>
		/// Typed static handle hiding the base one. It is null until EndInit.
		/// </summary>
		public new static MidAutumnGiftConfigCategory Instance;

		public override Type ConfigType => typeof(MidAutumnGiftConfig);

		public override string ConfigFile => "Theme/MidAutumnGiftConfig";

		public override void EndInit()
		{
			base.EndInit();
			// Exposed only after the base category's EndInit completes.
			Instance = this;
		}
	}

	public class MidAutumnGiftConfig : ThemeConfig
	{
		protected int m_Loops;

		protected int m_No;

		/// <summary>
		/// Name, Product and Icon are the text columns of this row. They are filled by QueryString.
		/// </summary>
		protected string m_Name;

		protected int m_Reset;

		protected int m_Cond;

		protected string m_Product;

		protected int m_Price;

		protected string m_Icon;

		/// <summary>
		/// Custom is the only array column. It is read with QueryIntArrayS, and its getter hands
		/// out the stored array reference, so writes into it are seen by every later reader.
		/// </summary>
		protected int[] m_Custom;

		/// <summary>
		/// Three reward slots, each a BonusIdN paired with BonusNumN.
		/// </summary>
		protected int m_BonusId1;

		protected int m_BonusNum1;

		protected int m_BonusId2;

		protected int m_BonusNum2;

		protected int m_BonusId3;

		protected int m_BonusNum3;

		public override int Loops
		{
			get
			{
				// The first read of any property loads all fifteen columns together.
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

		public override string Name
		{
			get
			{
				Initialize();
				return m_Name;
			}
			protected set
			{
				m_Name = value;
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

		public override int Price
		{
			get
			{
				Initialize();
				return m_Price;
			}
			protected set
			{
				m_Price = value;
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

		public override int[] Custom
		{
			get
			{
				Initialize();
				return m_Custom;
			}
			protected set
			{
				m_Custom = value;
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

		public MidAutumnGiftConfig()
			: base()
		{
			// Set before any load, so the reward flag is in place when Initialize first runs.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
			{
				// After the first load, calls return false and do not re-read the data.
				return false;
			}
			// Loops and No come first, but each lookup is independent by column name.
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Name = QueryString("Name");
			Reset = QueryInt("Reset");
			Cond = QueryInt("Cond");
			Product = QueryString("Product");
			Price = QueryInt("Price");
			Icon = QueryString("Icon");
			// The array column is parsed separately from the scalar columns.
			Custom = QueryIntArrayS("Custom");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			// The base step runs only after all fifteen fields here are set.
			return base.Initialize();
		}
	}
}
