/*
 * Defines the category for the "Theme/ThemeChargedConfig" table and the row type it produces. The
 * category names ThemeChargedConfig as its row type and stores itself in the static Instance after
 * its base EndInit completes. A row fills its nine integer fields lazily: the first property read
 * calls Initialize, which queries each column by name, and once m_Initialized is true later reads
 * just return the cached fields.
 */
namespace ETHotfix
{
	using System;
	using ETModel;

	/// <summary>
	/// 冲点配置文件目录
	/// </summary>
	[Config(ETModel.ConfigType.Category | ETModel.ConfigType.ScriptGeneral)]
	public class ThemeChargedConfigCategory: ThemeConfigCategory
	{
		/// <summary>
		/// Holds whichever category object most recently finished EndInit. It remains null before
		/// that.
		/// </summary>
		public static ThemeChargedConfigCategory Instance;

		public override Type ConfigType
		{
			get { return typeof(ThemeChargedConfig); }
		}

		public override string ConfigFile
		{
			// The path is relative and has no extension. The category's loading uses it to locate
			// the table.
			get { return "Theme/ThemeChargedConfig"; }
		}

		/// <summary>
		/// Instance is assigned only after base.EndInit returns, so it never exposes a
		/// half-initialized category.
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// 冲点配置文件
	/// </summary>
	public class ThemeChargedConfig: ThemeConfig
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
		
		
		//奖励道具ID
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
		//奖励道具数量1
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

		//奖励道具ID
		protected int m_BonusId2;
		public int BonusId2
		{
			get
			{
				this.Initialize();
				return this.m_BonusId2;
			}
			protected set
			{
				this.m_BonusId2 = value;
			}
		}
		//奖励道具数量2
		protected int m_BonusNum2;
		public int BonusNum2
		{
			get
			{
				this.Initialize();
				return this.m_BonusNum2;
			}
			protected set
			{
				this.m_BonusNum2 = value;
			}
		}

		//奖励道具ID
		protected int m_BonusId3;
		public int BonusId3
		{
			get
			{
				this.Initialize();
				return this.m_BonusId3;
			}
			protected set
			{
				this.m_BonusId3 = value;
			}
		}
		//奖励道具数量3
		protected int m_BonusNum3;
		public int BonusNum3
		{
			get
			{
				this.Initialize();
				return this.m_BonusNum3;
			}
			protected set
			{
				this.m_BonusNum3 = value;
			}
		}
		
		/// <summary>
		/// m_HasBonus is set as soon as the row is constructed, independently of whether Initialize
		/// has run.
		/// </summary>
		public ThemeChargedConfig()
		{
			this.m_HasBonus = true;
		}

		/// <summary>
		/// Returns false on any call after initialization. Otherwise it reads the columns, then
		/// returns the base result.
		/// </summary>
		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			// Protected setters store straight into the fields without calling Initialize, so
			// loading does not loop back through the getters.
			this.Loops = this.QueryInt("Loops");
			this.No = this.QueryInt("No");
			this.Cond = this.QueryInt("Cond");
			// Bonus IDs and counts are read as three separate ID/count column pairs, numbered 1 to
			// 3.
			this.BonusId1 = this.QueryInt("BonusId1");
			this.BonusNum1 = this.QueryInt("BonusNum1");
			this.BonusId2 = this.QueryInt("BonusId2");
			this.BonusNum2 = this.QueryInt("BonusNum2");
			this.BonusId3 = this.QueryInt("BonusId3");
			this.BonusNum3 = this.QueryInt("BonusNum3");
			// Called last, after all nine columns have been stored.
			return base.Initialize();
		}
	}
}
