/*
 * Declares a chain gift row type and the category that loads it from "Theme/ChainGiftConfig_610".
 * Any getter call runs Initialize, which skips the work when m_Initialized is set; otherwise it
 * reads each named column with QueryInt or QueryString, stores it through the protected setters,
 * and defers to the base Initialize. Unlike the 6000-range rows, this one queries no Custom
 * column, so Custom comes from ChainGiftConfig. The category publishes itself as Instance after
 * base EndInit.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class ChainGiftConfig_610 : ChainGiftConfig
	{
		/// <summary>
		/// These fields stay 0 or null until Initialize fills them. The public getters guarantee
		/// that load happens before a value is returned.
		/// </summary>
		protected int m_Group;
		protected int m_Loops;
		protected int m_No;
		protected string m_Name;
		protected int m_Cond;
		protected int m_UnlockType;
		protected string m_Product;
		protected int m_Price;
		protected string m_Icon;
		/// <summary>
		/// Five id and count pairs for rewards, each copied straight from its matching column.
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

		/// <summary>
		/// A read of any property loads the whole row through Initialize. Because the setters never
		/// call Initialize, the assignments inside it cannot recurse.
		/// </summary>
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

		public override int UnlockType
		{
			get
			{
				Initialize();
				return m_UnlockType;
			}

			protected set
			{
				m_UnlockType = value;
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

		/// <summary>
		/// These bonus properties are not overrides, so only code that knows the concrete type can
		/// read them.
		/// </summary>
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

		public int BonusId5
		{
			get
			{
				Initialize();
				return m_BonusId5;
			}

			protected set
			{
				m_BonusId5 = value;
			}
		}

		public int BonusNum5
		{
			get
			{
				Initialize();
				return m_BonusNum5;
			}

			protected set
			{
				m_BonusNum5 = value;
			}
		}


		/// <summary>
		/// Sets the inherited m_HasBonus flag on construction for every row of this type.
		/// </summary>
		public ChainGiftConfig_610()
		{
			m_HasBonus = true;
		}

		/// <summary>
		/// Returns false with no queries when m_Initialized is already set. Otherwise it returns
		/// what the base Initialize returns.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized) 
			{
                return false;
			}
            // The assignments use setters only. Calling a getter here would loop back into
            // Initialize before every field is set.
            Group = QueryInt("Group");
            Loops = QueryInt("Loops");
            No = QueryInt("No");
            Name = QueryString("Name");
            Cond = QueryInt("Cond");
			UnlockType = QueryInt("UnlockType");
            Product = QueryString("Product");
            Price = QueryInt("Price");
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
			return base.Initialize();
		}
	}

	/// <summary>
	/// ConfigType.CS tags the category. The row type and file path are supplied just below.
	/// </summary>
	[ConfigAttribute(ETModel.ConfigType.CS)]
	public class ChainGiftConfig_610Category : ChainGiftConfigCategory
	{
		/// <summary>
		/// Remains null until EndInit runs, after which it points at the last instance to finish
		/// EndInit.
		/// </summary>
		public static ChainGiftConfig_610Category Instance;
        
		public override Type ConfigType
		{
            get { return typeof(ChainGiftConfig_610); }
		}

        public override string ConfigFile
		{
            get { return "Theme/ChainGiftConfig_610"; }
		}
        
		/// <summary>
		/// Instance is published only after base EndInit returns normally.
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
        
    }
}
