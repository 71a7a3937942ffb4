/*
 * Pairs a category that registers the market shop table with the row type holding one entry of it.
 * The category names its row type and path, runs base.EndInit, and then publishes itself in the
 * static Instance field. Each MarketShopConfig row loads its eleven columns on the first property
 * access, including the two integer arrays CostItems and CostNums. Values pass through protected
 * setters before control is handed to the base initializer.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class MarketShopConfigCategory : ThemeConfigCategory
	{
		/// <summary>
		/// Hides the inherited Instance with a field of the concrete type. It stays null until
		/// EndInit has run for this category.
		/// </summary>
		public new static MarketShopConfigCategory Instance;

		public override Type ConfigType => typeof(MarketShopConfig);

		/// <summary>
		/// Path string handed to the base category through this override.
		/// </summary>
		public override string ConfigFile => "Theme/MarketShopConfig";

		public override void EndInit()
		{
			base.EndInit();
			// Assigned after base.EndInit, so callers see the instance only once the base
			// category's end-of-load work has completed.
			Instance = this;
		}
	}

	public class MarketShopConfig : ThemeConfig
	{
		protected int m_Loops;

		protected int m_No;

		protected int m_Group;

		protected int m_Reset;

		protected int m_Cond;

		protected string m_Icon;

		protected int m_Worth;

		/// <summary>
		/// Costs are kept as two separate arrays. Nothing in this class pairs CostItems with
		/// CostNums by index or checks that their lengths agree.
		/// </summary>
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

		public override int Worth
		{
			get
			{
				Initialize();
				return m_Worth;
			}
			protected set
			{
				m_Worth = value;
			}
		}

		public override int[] CostItems
		{
			get
			{
				Initialize();
				// Returns the stored array reference itself. A caller that writes into it changes
				// the value every later reader sees.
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

		public MarketShopConfig()
			: base()
		{
			// Marks this row type as one that carries reward columns, before any lazy load
			// happens.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// Later calls skip reloading and report false. Only the first call re-reads the
			// columns.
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
			Worth = QueryInt("Worth");
			// Array columns use QueryIntArrayS, unlike the scalar columns, which use QueryInt.
			CostItems = QueryIntArrayS("CostItems");
			CostNums = QueryIntArrayS("CostNums");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			// The base initializer runs last, after all eleven values are stored.
			return base.Initialize();
		}
	}
}
