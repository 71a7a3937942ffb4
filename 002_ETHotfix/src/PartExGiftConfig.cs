/*
 * Defines the gift-pack category and its row type, built on the shared activity config base
 * classes. The category binds ActivityConfigCategory to PartExGiftConfig rows and the
 * Activity/PartExGiftConfig file, then exposes itself through the static Instance once EndInit
 * completes. A row overrides the activity members No, Name, Reset, Cond, Product, Price and Icon,
 * and adds five bonus id/number pairs. Every getter calls Initialize, which fills all seventeen
 * fields the first time and returns false once m_Initialized is set.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>礼包配置</summary>
	[ConfigAttribute((int)ETModel.ConfigType.Config)]
	public class PartExGiftConfigCategory: ActivityConfigCategory
	{
		/// <summary>
		/// Null until EndInit has run, so callers that read it earlier get null.
		/// </summary>
		public static PartExGiftConfigCategory Instance;
		public override System.Type ConfigType => typeof(PartExGiftConfig);
		public override string ConfigFile => "Activity/PartExGiftConfig";
		
		public override void EndInit()
		{
			base.EndInit();
			// Published only after the base EndInit has returned, so a throwing base call leaves
			// the previous Instance in place.
			Instance = this;
		}
	}

	public class PartExGiftConfig: ActivityConfig
	{
		protected int m_No;
		/// <summary>
		/// No and the other overridden members let code that holds an ActivityConfig reach these
		/// lazily loaded values without knowing the concrete type.
		/// </summary>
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
		/// <summary>
		/// Name, Product and Icon are strings read with QueryString; every other column is an
		/// integer from QueryInt.
		/// </summary>
		protected string m_Name;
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
		/// <summary>重置</summary>
		protected int m_Reset;
		/// <summary>重置</summary>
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
		/// <summary>条件</summary>
		protected int m_Cond;
		/// <summary>条件</summary>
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
		/// <summary>购买产品</summary>
		protected string m_Product;
		/// <summary>购买产品</summary>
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
		protected int m_Price;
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
		protected string m_Icon;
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
		protected int m_BonusId1;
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
		protected int m_BonusNum1;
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
		protected int m_BonusId2;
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
		protected int m_BonusNum2;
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
		protected int m_BonusId3;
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
		protected int m_BonusNum3;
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
		protected int m_BonusId4;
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
		protected int m_BonusNum4;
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
		protected int m_BonusId5;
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
		protected int m_BonusNum5;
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
		/// Sets m_HasBonus true to match the five BonusId/BonusNum pairs.
		/// </summary>
		public PartExGiftConfig(): base()
		{
			m_HasBonus = true;
		}

		
		public override bool Initialize()
		{
			if (m_Initialized) {
				return false;
			}
			
			m_No = QueryInt("No");
			m_Name = QueryString("Name");
			m_Reset = QueryInt("Reset");
			m_Cond = QueryInt("Cond");
			// Product is set through its setter while the neighbouring columns are written to
			// fields directly. The setter only stores the value, so the outcome is the same and
			// nothing re-enters Initialize.
			Product = QueryString("Product");
			m_Price = QueryInt("Price");
			m_Icon = QueryString("Icon");
			// The five pairs are read in order, and pair n joins BonusIdn with BonusNumn; for
			// example, BonusId4 goes with BonusNum4.
			m_BonusId1 = QueryInt("BonusId1");
			m_BonusNum1 = QueryInt("BonusNum1");
			m_BonusId2 = QueryInt("BonusId2");
			m_BonusNum2 = QueryInt("BonusNum2");
			m_BonusId3 = QueryInt("BonusId3");
			m_BonusNum3 = QueryInt("BonusNum3");
			m_BonusId4 = QueryInt("BonusId4");
			m_BonusNum4 = QueryInt("BonusNum4");
			m_BonusId5 = QueryInt("BonusId5");
			m_BonusNum5 = QueryInt("BonusNum5");
			// Runs after all seventeen fields are set and supplies the method's return value.
			return base.Initialize();
		}
	}
}
