/*
 * Supplies a task table: a ThemeTaskConfigCategory subclass that loads
 * "Theme/ThemeBlindBoxTaskConfig" into ThemeTaskConfig rows. Each row has a sequence number, a
 * condition value and one bonus pair. Row getters trigger a one-time Initialize that copies the
 * four int columns into protected fields and returns the base result. The category sets the static
 * Instance after base.EndInit.
 */
using System;
using ETModel;

namespace ETHotfix
{
	#region 配置文件[ThemeBlindBoxTaskConfig]实体相关定义
	//[ThemeBlindBoxTaskConfigCategory]
	[Config(-1073741568)]
	public class ThemeBlindBoxTaskConfigCategory : ThemeTaskConfigCategory
	{
		/// <summary>
		/// Stays null until this category's EndInit has run.
		/// </summary>
		public static ThemeBlindBoxTaskConfigCategory Instance;

		public override System.Type ConfigType{get { return typeof (ThemeBlindBoxTaskConfig);}}
		public override string ConfigFile{get{ return "Theme/ThemeBlindBoxTaskConfig";}}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	//[ThemeBlindBoxTaskConfig]
	public class ThemeBlindBoxTaskConfig:ThemeTaskConfig
	{
		
		protected int m_No;
		
		protected int m_Cond;
		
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
		/// 活动任务类型对应任务类型条件
		/// </summary>
 		public override int Cond
		  {
		      get
			  {
			  	  // Cond and No override members of ThemeTaskConfig, so code working with the base
			  	  // task type reads these loaded values.
			  	  this.Initialize();
				  return m_Cond;
			  }
			  protected set
			  {
			  	  this.m_Cond = value;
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


		 public ThemeBlindBoxTaskConfig()
		 {
		 	// The single bonus pair is enough for the row to set m_HasBonus to true.
		 	this.m_HasBonus = true;
		 }



		/// <summary>
        /// 初始化
        /// </summary>
		public override bool Initialize()
		{
			// Once the row is flagged as loaded, later calls stop here and return false.
			if (m_Initialized)
			{
				return false;
			}

            #region 普通属性
   			    // Reads the four int columns in declaration order.
   			    this.No = base.QueryInt("No");
   			    this.Cond = base.QueryInt("Cond");
   			    this.BonusId1 = base.QueryInt("BonusId1");
   			    this.BonusNum1 = base.QueryInt("BonusNum1");
   			#endregion

   			return base.Initialize();
   		}

	}
	#endregion
}
