/*
 * Pairs a category that names the camp-war exchange shop table with the row type that reads it.
 * The category reports ThemeCampWarTradeConfig as its row type and
 * "CampWar/ThemeCampWarTradeConfig" as its file. After its base EndInit finishes, it publishes
 * itself in the static Instance. Each row loads lazily: the first getter call runs Initialize,
 * which reads eleven columns (integers, one string and two integer arrays) into protected fields
 * before calling the base Initialize.
 */
namespace ETHotfix
{
	using System;
	using ETModel;

	/// <summary>
	/// 联盟站活动玩法1兑换商店配置目录
	/// </summary>
	[Config(ETModel.ConfigType.Category | ETModel.ConfigType.ScriptGeneral)]
	public class ThemeCampWarTradeConfigCategory: ThemeConfigCategory
	{
		/// <summary>
		/// Stays null until EndInit has run. If EndInit runs on several category objects, the last
		/// one to finish is the one stored here.
		/// </summary>
		public static ThemeCampWarTradeConfigCategory Instance;

		public override Type ConfigType
		{
			// The base category is handed this type through the override, so rows from the file
			// are read as ThemeCampWarTradeConfig.
			get { return typeof(ThemeCampWarTradeConfig); }
		}

		public override string ConfigFile
		{
			// A relative resource path, without an extension, under which the table is looked up.
			get { return "CampWar/ThemeCampWarTradeConfig"; }
		}

		/// <summary>
		/// The base EndInit runs before Instance is assigned, so code reading Instance sees a
		/// category whose base initialization has already completed.
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// 联盟站活动玩法1兑换商店配置
	/// </summary>
	public class ThemeCampWarTradeConfig: ThemeConfig
	{
		//所属轮次
		protected int m_Loops;

		public override int Loops
		{
			get
			{
				this.Initialize();
				return this.m_Loops;
			}
			protected set
			{
				this.m_Loops = value;
			}
		}

		//阶段
		protected int m_No;

		public override int No
		{
			get
			{
				this.Initialize();
				return this.m_No;
			}
			protected set
			{
				this.m_No = value;
			}
		}

		//宝箱组
		protected int m_Group;

		public override int Group
		{
			get
			{
				this.Initialize();
				return this.m_Group;
			}
			protected set
			{
				this.m_Group = value;
			}
		}

		//刷新方式
		protected int m_Reset;

		public override int Reset
		{
			get
			{
				this.Initialize();
				return this.m_Reset;
			}
			protected set
			{
				this.m_Reset = value;
			}
		}

		//购买条件
		protected int m_Cond;

		public override int Cond
		{
			get
			{
				this.Initialize();
				return this.m_Cond;
			}
			protected set
			{
				this.m_Cond = value;
			}
		}

		//图标
		protected string m_Icon;

		public override string Icon
		{
			get
			{
				this.Initialize();
				return this.m_Icon;
			}
			protected set
			{
				this.m_Icon = value;
			}
		}

		//支付道具ID
		protected int[] m_CostItems;

		/// <summary>
		/// The getter returns the stored array itself, so a caller that writes into it changes what
		/// every later reader sees.
		/// </summary>
		public override int[] CostItems
		{
			get
			{
				this.Initialize();
				return this.m_CostItems;
			}
			protected set
			{
				this.m_CostItems = value;
			}
		}

		//支付道具数量
		protected int[] m_CostNums;

		/// <summary>
		/// Read from its own column, independently of CostItems. Any index-by-index pairing of item
		/// with amount depends on the data giving both arrays matching entries.
		/// </summary>
		public override int[] CostNums
		{
			get
			{
				this.Initialize();
				return this.m_CostNums;
			}
			protected set
			{
				this.m_CostNums = value;
			}
		}

		//购买1次获得的道具ID
		protected int m_BonusId1;

		public int BonusId1
		{
			get
			{
				this.Initialize();
				return this.m_BonusId1;
			}
			protected set
			{
				this.m_BonusId1 = value;
			}
		}

		//购买1次获得的道具数
		protected int m_BonusNum1;

		public int BonusNum1
		{
			get
			{
				this.Initialize();
				return this.m_BonusNum1;
			}
			protected set
			{
				this.m_BonusNum1 = value;
			}
		}

		//折扣
		protected int m_Discount;

		public int Discount
		{
			get
			{
				this.Initialize();
				return this.m_Discount;
			}
			protected set
			{
				this.m_Discount = value;
			}
		}

		/// <summary>
		/// The bonus flag is set in the constructor, so it is true before any column has been read.
		/// </summary>
		public ThemeCampWarTradeConfig()
		{
			this.m_HasBonus = true;
		}

		/// <summary>
		/// Returns false immediately once m_Initialized is true. Otherwise it loads every column
		/// and returns the base Initialize result.
		/// </summary>
		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			// Each setter writes its field directly without calling Initialize, so loading here
			// never recurses back through a getter.
			this.Loops = this.QueryInt("Loops");
			this.No = this.QueryInt("No");
			this.Group = this.QueryInt("Group");
			this.Reset = this.QueryInt("Reset");
			this.Cond = this.QueryInt("Cond");
			// Icon is the only column read as a string, via QueryString. All the others are
			// integers or integer arrays.
			this.Icon = this.QueryString("Icon");
			// QueryIntArrayS yields a whole int array per column. Both cost columns are stored as
			// returned.
			this.CostItems = this.QueryIntArrayS("CostItems");
			this.CostNums = this.QueryIntArrayS("CostNums");
			this.BonusId1 = this.QueryInt("BonusId1");
			this.BonusNum1 = this.QueryInt("BonusNum1");
			this.Discount = this.QueryInt("Discount");
			// The base Initialize runs last, after all eleven fields are populated.
			return base.Initialize();
		}
	}
}
