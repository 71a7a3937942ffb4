/*
 * Pairs the category for "Theme/ThemeBlindBoxConfig" with a compact row type holding a sequence
 * number, a Worth value and a single bonus id/count pair. As with the other theme rows, any getter
 * first calls Initialize, which reads the four columns as ints and then returns base.Initialize.
 * The category becomes reachable through Instance once its EndInit has finished.
 */
using System;
using ETModel;

namespace ETHotfix
{
	#region 配置文件[ThemeBlindBoxConfig]实体相关定义
	//[ThemeBlindBoxConfigCategory]
	[Config(-1073741568)]
	public class ThemeBlindBoxConfigCategory : ThemeConfigCategory
	{
		/// <summary>
		/// Null before EndInit completes on this category.
		/// </summary>
		public static ThemeBlindBoxConfigCategory Instance;

		public override System.Type ConfigType{get { return typeof (ThemeBlindBoxConfig);}}
		public override string ConfigFile{get{ return "Theme/ThemeBlindBoxConfig";}}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	//[ThemeBlindBoxConfig]
	public class ThemeBlindBoxConfig:ThemeConfig
	{
		
		protected int m_No;
		
		protected int m_Worth;
		
		protected int m_BonusId1;
		
		protected int m_BonusNum1;
		
		
		/// <summary>
		/// 序列号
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
		/// 层数
		/// </summary>
 		public override int Worth
		  {
		      get
			  {
			  	  // No and Worth override ThemeConfig members, so code using the base type reads
			  	  // these loaded values.
			  	  this.Initialize();
				  return m_Worth;
			  }
			  protected set
			  {
			  	  this.m_Worth = value;
			  }
		 }
		
		/// <summary>
		/// 物品ID
		/// </summary>
 		public int BonusId1
		  {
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
		/// 物品数量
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


		 public ThemeBlindBoxConfig()
		 {
		 	// Flags the row as carrying a bonus even though it has just one pair, BonusId1 and
		 	// BonusNum1.
		 	this.m_HasBonus = true;
		 }



		/// <summary>
        /// 初始化
        /// </summary>
		public override bool Initialize()
		{
			// After m_Initialized is set, returns false without touching the fields.
			if (m_Initialized)
			{
				return false;
			}

            #region 普通属性
   			    // All four columns are ints, so there are no string lookups.
   			    this.No = base.QueryInt("No");
   			    this.Worth = base.QueryInt("Worth");
   			    this.BonusId1 = base.QueryInt("BonusId1");
   			    this.BonusNum1 = base.QueryInt("BonusNum1");
   			#endregion

   			return base.Initialize();
   		}

	}
	#endregion
}
