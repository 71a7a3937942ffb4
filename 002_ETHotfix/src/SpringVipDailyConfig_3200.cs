/*
 * Declares the category bound to "Theme/SpringVipDailyConfig_3200" and the row class it yields.
 * The row has the same thirteen columns as SpringVipDailyConfig: loop and tier numbers, an icon,
 * and five bonus id/count pairs. Row properties load lazily: the first getter to run calls
 * Initialize, which reads every column through the inherited query helpers into protected fields
 * and finishes with base.Initialize. The category exposes itself via a static Instance, set at the
 * end of EndInit after the base has completed.
 */
using System;
using ETModel;

namespace ETHotfix
{
	#region 配置文件[SpringVipDailyConfig_3200]实体相关定义
	//[SpringVipDailyConfig_3200Category]
	[Config(-1073741568)]
	public class SpringVipDailyConfig_3200Category : ThemeConfigCategory
	{
		/// <summary>
		/// Set by EndInit. Readers before that see null.
		/// </summary>
		public static SpringVipDailyConfig_3200Category Instance;

		/// <summary>
		/// Ties the category to the row class declared below it.
		/// </summary>
		public override System.Type ConfigType{get { return typeof (SpringVipDailyConfig_3200);}}
		public override string ConfigFile{get{ return "Theme/SpringVipDailyConfig_3200";}}

		public override void EndInit()
		{
			// Placed ahead of the Instance assignment, so the category is published only if
			// base.EndInit returns without throwing.
			base.EndInit();
			Instance = this;
		}
	}

	//[SpringVipDailyConfig_3200]
	public class SpringVipDailyConfig_3200:ThemeConfig
	{
		
		/// <summary>
		/// Populated solely by Initialize through the protected setters.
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
			  	  // Loads the row on first access. The returned bool is not used.
			  	  this.Initialize();
				  return m_Loops;
			  }
			  // A write here does not mark the row loaded. A value set before the first read is
			  // therefore replaced by the column value when that read triggers Initialize.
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
		      get
			  {
			  	  // The bonus getters follow the same lazy pattern. Pairs with the same number
			  	  // belong together, for example BonusId4 with BonusNum4.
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


		 public SpringVipDailyConfig_3200()
		 {
		 	// m_HasBonus is true for this table, as for the other spring VIP rows.
		 	this.m_HasBonus = true;
		 }



		/// <summary>
        /// 初始化
        /// </summary>
		public override bool Initialize()
		{
			// The guard makes Initialize a no-op that returns false once m_Initialized is set,
			// however many getters call it.
			if (m_Initialized)
			{
				return false;
			}

            #region 普通属性
   			    // Thirteen columns are read in order, and only Icon uses QueryString.
   			    this.Loops = base.QueryInt("Loops");
   			    this.No = base.QueryInt("No");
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

   			// The base result is returned on any pass that gets past the guard.
   			return base.Initialize();
   		}

	}
	#endregion
}
