/*
 * Defines the category for the "Theme/SpringVipDailyConfig" table and its row type. The row is a
 * reduced variant of the spring VIP row, without Name, Reset, Cond, Product or Price. It keeps
 * Loops, No and Icon as ThemeConfig overrides and the same five bonus id/count pairs. Reading any
 * property runs Initialize, which on its first pass copies thirteen columns into the protected
 * fields and then returns base.Initialize. The category publishes itself as Instance after its
 * base EndInit finishes.
 */
using System;
using ETModel;

namespace ETHotfix
{
	#region 配置文件[SpringVipDailyConfig]实体相关定义
	//[SpringVipDailyConfigCategory]
	[Config(-1073741568)]
	public class SpringVipDailyConfigCategory : ThemeConfigCategory
	{
		/// <summary>
		/// Static and shared by every caller. It stays null until this category's EndInit has run.
		/// </summary>
		public static SpringVipDailyConfigCategory Instance;

		public override System.Type ConfigType{get { return typeof (SpringVipDailyConfig);}}
		public override string ConfigFile{get{ return "Theme/SpringVipDailyConfig";}}

		public override void EndInit()
		{
			// Base end-of-load work runs before Instance is assigned, so the category is never
			// published mid-initialization.
			base.EndInit();
			Instance = this;
		}
	}

	//[SpringVipDailyConfig]
	public class SpringVipDailyConfig:ThemeConfig
	{
		
		/// <summary>
		/// These fields keep their default values until the first load.
		/// </summary>
		protected int m_Loops;
		
		protected int m_No;
		
		protected string m_Icon;
		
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
		/// 循环周期序号
		/// </summary>
 		public override int Loops
		  {
		      get
			  {
			  	  // Besides returning the field, the getter's only job is to force the one-time
			  	  // load. The bool that Initialize returns is discarded.
			  	  this.Initialize();
				  return m_Loops;
			  }
			  // Writes go straight to the field. Only Initialize or a subclass can call this
			  // setter.
			  protected set
			  {
			  	  this.m_Loops = value;
			  }
		 }
		
		/// <summary>
		/// 档次序号
		/// </summary>
 		public override int No
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_No;
			  }
			  protected set
			  {
			  	  this.m_No = value;
			  }
		 }
		
		/// <summary>
		/// 图标
		/// </summary>
 		public override string Icon
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Icon;
			  }
			  protected set
			  {
			  	  this.m_Icon = value;
			  }
		 }
		
		/// <summary>
		/// Bonus1-道具ID
		/// </summary>
 		public int BonusId1
		  {
		      // There are five numbered bonus pairs, each id matched with the count of the same
		      // number. They are read from columns named BonusIdN and BonusNumN.
		      get
			  {
			  	  this.Initialize();
				  return m_BonusId1;
			  }
			  protected set
			  {
			  	  this.m_BonusId1 = value;
			  }
		 }
		
		/// <summary>
		/// Bonus1-道具数量
		/// </summary>
 		public int BonusNum1
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusNum1;
			  }
			  protected set
			  {
			  	  this.m_BonusNum1 = value;
			  }
		 }
		
		/// <summary>
		/// Bonus2-道具ID
		/// </summary>
 		public int BonusId2
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusId2;
			  }
			  protected set
			  {
			  	  this.m_BonusId2 = value;
			  }
		 }
		
		/// <summary>
		/// Bonus2-道具数量
		/// </summary>
 		public int BonusNum2
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusNum2;
			  }
			  protected set
			  {
			  	  this.m_BonusNum2 = value;
			  }
		 }
		
		/// <summary>
		/// Bonus3-道具ID
		/// </summary>
 		public int BonusId3
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusId3;
			  }
			  protected set
			  {
			  	  this.m_BonusId3 = value;
			  }
		 }
		
		/// <summary>
		/// Bonus3-道具数量
		/// </summary>
 		public int BonusNum3
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusNum3;
			  }
			  protected set
			  {
			  	  this.m_BonusNum3 = value;
			  }
		 }
		
		/// <summary>
		/// Bonus4-道具ID
		/// </summary>
 		public int BonusId4
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusId4;
			  }
			  protected set
			  {
			  	  this.m_BonusId4 = value;
			  }
		 }
		
		/// <summary>
		/// Bonus4-道具数量
		/// </summary>
 		public int BonusNum4
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusNum4;
			  }
			  protected set
			  {
			  	  this.m_BonusNum4 = value;
			  }
		 }
		
		/// <summary>
		/// Bonus5-道具ID
		/// </summary>
 		public int BonusId5
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusId5;
			  }
			  protected set
			  {
			  	  this.m_BonusId5 = value;
			  }
		 }
		
		/// <summary>
		/// Bonus5-道具数量
		/// </summary>
 		public int BonusNum5
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_BonusNum5;
			  }
			  protected set
			  {
			  	  this.m_BonusNum5 = value;
			  }
		 }


		 /// <summary>
		 /// Marks rows of this table as carrying bonus pairs, matching the five pairs declared
		 /// here.
		 /// </summary>
		 public SpringVipDailyConfig()
		 {
		 	this.m_HasBonus = true;
		 }



		/// <summary>
        /// 初始化
        /// </summary>
		public override bool Initialize()
		{
			// Returns false with no work once m_Initialized is true, so repeated reads through
			// getters do not re-query columns.
			if (m_Initialized)
			{
				return false;
			}

            #region 普通属性
   			    this.Loops = base.QueryInt("Loops");
   			    this.No = base.QueryInt("No");
   			    // Icon is the only string column here. The other twelve are read with QueryInt.
   			    this.Icon = base.QueryString("Icon");
   			    this.BonusId1 = base.QueryInt("BonusId1");
   			    this.BonusNum1 = base.QueryInt("BonusNum1");
   			    this.BonusId2 = base.QueryInt("BonusId2");
   			    this.BonusNum2 = base.QueryInt("BonusNum2");
   			    this.BonusId3 = base.QueryInt("BonusId3");
   			    this.BonusNum3 = base.QueryInt("BonusNum3");
   			    this.BonusId4 = base.QueryInt("BonusId4");
   			    this.BonusNum4 = base.QueryInt("BonusNum4");
   			    this.BonusId5 = base.QueryInt("BonusId5");
   			    this.BonusNum5 = base.QueryInt("BonusNum5");
   			#endregion

   			// On a pass past the guard, the result is whatever the base reports after all thirteen
   			// fields are set.
   			return base.Initialize();
   		}

	}
	#endregion
}
