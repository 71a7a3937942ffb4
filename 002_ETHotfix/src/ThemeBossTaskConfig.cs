/*
 * Connects the "Theme/ThemeBossTaskConfig" table to ThemeTaskConfig rows holding a group, a task
 * number, a condition value and three bonus id/count pairs. Group, TaskId and Cond override the
 * task base, while the bonus properties are new to this class. Getters call Initialize first,
 * which on a pass past its guard copies nine int columns into protected fields and returns
 * base.Initialize. The category publishes itself through Instance once base.EndInit is done.
 */
using System;
using ETModel;

namespace ETHotfix
{
	#region 配置文件[ThemeBossTaskConfig]实体相关定义
	//[ThemeBossTaskConfigCategory]
	[Config(-1073741568)]
	public class ThemeBossTaskConfigCategory : ThemeTaskConfigCategory
	{
		/// <summary>
		/// Stays null until this category's EndInit has completed.
		/// </summary>
		public static ThemeBossTaskConfigCategory Instance;

		public override System.Type ConfigType{get { return typeof (ThemeBossTaskConfig);}}
		public override string ConfigFile{get{ return "Theme/ThemeBossTaskConfig";}}

		public override void EndInit()
		{
			// Kept first, so Instance is never set if the base end-of-load step throws.
			base.EndInit();
			Instance = this;
		}
	}

	//[ThemeBossTaskConfig]
	public class ThemeBossTaskConfig:ThemeTaskConfig
	{
		
		/// <summary>
		/// These fields hold 0 until Initialize copies the columns in.
		/// </summary>
		protected int m_Group;
		
		protected int m_TaskId;
		
		protected int m_Cond;
		
		protected int m_BonusId1;
		
		protected int m_BonusNum1;
		
		protected int m_BonusId2;
		
		protected int m_BonusNum2;
		
		protected int m_BonusId3;
		
		protected int m_BonusNum3;
		
		
		/// <summary>
		/// 组
		/// </summary>
 		public override int Group
		  {
		      get
			  {
			  	  // Forces the one-time load before returning the field. The bool result is not
			  	  // used.
			  	  this.Initialize();
				  return m_Group;
			  }
			  protected set
			  {
			  	  this.m_Group = value;
			  }
		 }
		
		/// <summary>
		/// 任务号
		/// </summary>
 		public override int TaskId
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_TaskId;
			  }
			  protected set
			  {
			  	  this.m_TaskId = value;
			  }
		 }
		
		/// <summary>
		/// 条件类型对应的条件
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
		/// 物品ID
		/// </summary>
 		public int BonusId1
		  {
		      // This row has three pairs rather than five, with BonusId1 matched to BonusNum1 and
		      // so on.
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


		 public ThemeBossTaskConfig()
		 {
		 	// The three bonus pairs make m_HasBonus true for this table.
		 	this.m_HasBonus = true;
		 }



		/// <summary>
        /// 初始化
        /// </summary>
		public override bool Initialize()
		{
			// Stops with false once m_Initialized is true, so repeated getter calls cost one flag
			// check.
			if (m_Initialized)
			{
				return false;
			}

            #region 普通属性
   			    // Nine int columns are read in declaration order, Group first and BonusNum3 last.
   			    this.Group = base.QueryInt("Group");
   			    this.TaskId = base.QueryInt("TaskId");
   			    this.Cond = base.QueryInt("Cond");
   			    this.BonusId1 = base.QueryInt("BonusId1");
   			    this.BonusNum1 = base.QueryInt("BonusNum1");
   			    this.BonusId2 = base.QueryInt("BonusId2");
   			    this.BonusNum2 = base.QueryInt("BonusNum2");
   			    this.BonusId3 = base.QueryInt("BonusId3");
   			    this.BonusNum3 = base.QueryInt("BonusNum3");
   			#endregion

   			return base.Initialize();
   		}

	}
	#endregion
}
