/*
 * Binds the "Theme/ThemeBossConfig" table to ADailyBossConfig rows. Each row carries a group, hit
 * points, a reward array and two Fix64 values. All five properties override the daily boss base,
 * so code holding that base type reads these values. Each getter forces the one-time Initialize,
 * which pulls the columns through QueryInt, QueryIntArrayS and QueryFix64. The category publishes
 * itself as Instance after base.EndInit.
 */
using System;
using ETModel;

namespace ETHotfix
{
	#region 配置文件[ThemeBossConfig]实体相关定义
	//[ThemeBossConfigCategory]
	[Config(-1073741568)]
	public class ThemeBossConfigCategory : ADailyBossConfigCategory
	{
		public static ThemeBossConfigCategory Instance;

		public override System.Type ConfigType{get { return typeof (ThemeBossConfig);}}
		public override string ConfigFile{get{ return "Theme/ThemeBossConfig";}}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	//[ThemeBossConfig]
	public class ThemeBossConfig:ADailyBossConfig
	{
		
		protected int m_Group;
		
		protected int m_Hp;
		
		/// <summary>
		/// The Reward getter returns this array reference itself. Element changes made by any
		/// caller are therefore seen by every later reader of the row.
		/// </summary>
		protected int[] m_Reward;
		
		protected Fix64 m_AtkUp;
		
		protected Fix64 m_AtkSpeedUp;
		
		
		/// <summary>
		/// 组别
		/// </summary>
 		public override int Group
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Group;
			  }
			  protected set
			  {
			  	  this.m_Group = value;
			  }
		 }
		
		/// <summary>
		/// 血量
		/// </summary>
 		public override int Hp
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Hp;
			  }
			  protected set
			  {
			  	  this.m_Hp = value;
			  }
		 }
		
		/// <summary>
		/// 通关奖励
		/// </summary>
 		public override int[] Reward
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Reward;
			  }
			  protected set
			  {
			  	  this.m_Reward = value;
			  }
		 }
		
		/// <summary>
		/// 攻击力上升百分比
		/// </summary>
 		public override Fix64 AtkUp
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_AtkUp;
			  }
			  protected set
			  {
			  	  this.m_AtkUp = value;
			  }
		 }
		
		/// <summary>
		/// 攻击速度上升百分比
		/// </summary>
 		public override Fix64 AtkSpeedUp
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_AtkSpeedUp;
			  }
			  protected set
			  {
			  	  this.m_AtkSpeedUp = value;
			  }
		 }

		 public ThemeBossConfig()
		 {
		 	// There are no bonus pairs here, so m_HasBonus is false. The Reward array is the only
		 	// reward-related column.
		 	this.m_HasBonus = false;
		 }



		/// <summary>
        /// 初始化
        /// </summary>
		public override bool Initialize()
		{
			// Returns false without reading anything once m_Initialized is true.
			if (m_Initialized)
			{
				return false;
			}

   			    this.Group = base.QueryInt("Group");
   			    this.Hp = base.QueryInt("Hp");
   			    // Reward is the only array column. Its element format and its result for an empty
   			    // cell are decided by QueryIntArrayS.
   			    this.Reward = base.QueryIntArrayS("Reward");
   			    // The two rate columns are read as Fix64 through QueryFix64, not as int.
   			    this.AtkUp = base.QueryFix64("AtkUp");
   			    this.AtkSpeedUp = base.QueryFix64("AtkSpeedUp");

   			return base.Initialize();
   		}

	}
	#endregion
}
