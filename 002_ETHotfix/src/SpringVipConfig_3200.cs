/*
 * Declares the category that loads the "Theme/SpringVipConfig_3200" table, along with the row type
 * it produces. The category reports SpringVipConfig_3200 as its row type and, once base.EndInit
 * completes, publishes itself through the static Instance field. Each row has the same shape as
 * SpringVipConfig: eight properties overriding ThemeConfig plus five bonus id/count pairs. All of
 * them are backed by protected fields that a single Initialize pass fills on first read. Getters
 * call Initialize themselves, so callers do not have to initialize a row before reading it.
 */
using System;
using ETModel;

namespace ETHotfix
{
	#region 配置文件[SpringVipConfig_3200]实体相关定义
	//[SpringVipConfig_3200Category]
	[Config(-1073741568)]
	public class SpringVipConfig_3200Category : ThemeConfigCategory
	{
		/// <summary>
		/// Null until EndInit has run on a category instance. If more than one instance finishes
		/// EndInit, the last one replaces the earlier reference.
		/// </summary>
		public static SpringVipConfig_3200Category Instance;

		/// <summary>
		/// Points at the row class declared further down in this file.
		/// </summary>
		public override System.Type ConfigType{get { return typeof (SpringVipConfig_3200);}}
		/// <summary>
		/// Relative path under the Theme folder, given with no file extension.
		/// </summary>
		public override string ConfigFile{get{ return "Theme/SpringVipConfig_3200";}}

		/// <summary>
		/// The order matters. base.EndInit runs first, so Instance only becomes visible after the
		/// base has finished. If base.EndInit throws, Instance is never assigned.
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	//[SpringVipConfig_3200]
	public class SpringVipConfig_3200:ThemeConfig
	{
		
		/// <summary>
		/// As in the other row types, these fields stay at 0 or null until the first getter or
		/// explicit Initialize call.
		/// </summary>
		protected int m_Loops;
		
		protected int m_No;
		
		protected string m_Name;
		
		protected int m_Reset;
		
		protected int m_Cond;
		
		protected string m_Product;
		
		protected int m_Price;
		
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
			  	  // Every getter starts with the same Initialize call. With m_Initialized already
			  	  // true it returns false immediately, so after the first load the cost is one
			  	  // flag check.
			  	  this.Initialize();
				  return m_Loops;
			  }
			  // Protected setters are what Initialize writes through, and they do not mark the row
			  // loaded. For example, if a subclass sets Loops to 5 before any read, the next
			  // getter runs Initialize, which reads the "Loops" column and overwrites the 5.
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
		/// 档次
		/// </summary>
 		public override string Name
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Name;
			  }
			  protected set
			  {
			  	  this.m_Name = value;
			  }
		 }
		
		/// <summary>
		/// 重置天数
		/// </summary>
 		public override int Reset
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Reset;
			  }
			  protected set
			  {
			  	  this.m_Reset = value;
			  }
		 }
		
		/// <summary>
		/// 开启条件
		/// </summary>
 		public override int Cond
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Cond;
			  }
			  protected set
			  {
			  	  this.m_Cond = value;
			  }
		 }
		
		/// <summary>
		/// 外部商品ID
		/// </summary>
 		public override string Product
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Product;
			  }
			  protected set
			  {
			  	  this.m_Product = value;
			  }
		 }
		
		/// <summary>
		/// 钻石价格
		/// </summary>
 		public override int Price
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Price;
			  }
			  protected set
			  {
			  	  this.m_Price = value;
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
			  	  // BonusId1 through BonusNum5 are declared without override, so they can only be
			  	  // read through a SpringVipConfig_3200 reference.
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
		 /// m_HasBonus is set before any load happens, so it holds even for a row whose Initialize
		 /// has not yet run.
		 /// </summary>
		 public SpringVipConfig_3200()
		 {
		 	this.m_HasBonus = true;
		 }



		/// <summary>
        /// 初始化
        /// </summary>
		public override bool Initialize()
		{
			// The guard ends the method with false once the row is flagged as loaded. Any call
			// that gets past it re-reads every column.
			if (m_Initialized)
			{
				return false;
			}

            #region 普通属性
   			    // Loads eighteen columns in declaration order. Name, Product and Icon are read as
   			    // strings and the rest as ints.
   			    this.Loops = base.QueryInt("Loops");
   			    this.No = base.QueryInt("No");
   			    this.Name = base.QueryString("Name");
   			    this.Reset = base.QueryInt("Reset");
   			    this.Cond = base.QueryInt("Cond");
   			    this.Product = base.QueryString("Product");
   			    this.Price = base.QueryInt("Price");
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

   			// The base call comes last, so the value returned on a pass past the guard is the
   			// base's outcome with all fields already in place. Calls stopped by the guard return
   			// false instead.
   			return base.Initialize();
   		}

	}
	#endregion
}
