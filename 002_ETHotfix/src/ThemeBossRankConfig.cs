/*
 * Maps the "Theme/ThemeBossRankConfig" table to RankBonusConfig rows, each with a group, Max and
 * Min values and up to five bonus id/count pairs. The category derives from
 * RankGroupBonusConfigCategory rather than ThemeConfigCategory. Its Config attribute value also
 * differs from that of the other theme tables here. Row properties load lazily: any getter calls
 * Initialize, which copies thirteen int columns into protected fields and returns base.Initialize.
 * After base.EndInit, the category stores itself in the static Instance.
 */
using System;
using ETModel;

namespace ETHotfix
{
	#region 配置文件[ThemeBossRankConfig]实体相关定义
	//[ThemeBossRankConfigCategory]
	[Config(1073742080)]
	public class ThemeBossRankConfigCategory : RankGroupBonusConfigCategory
	{
		/// <summary>
		/// Null until EndInit runs. If several instances finish EndInit, the last one replaces the
		/// earlier reference.
		/// </summary>
		public static ThemeBossRankConfigCategory Instance;

		public override System.Type ConfigType{get { return typeof (ThemeBossRankConfig);}}
		/// <summary>
		/// Lives under the Theme folder like the other boss tables.
		/// </summary>
		public override string ConfigFile{get{ return "Theme/ThemeBossRankConfig";}}

		public override void EndInit()
		{
			// Runs before the Instance assignment, so readers only see the category after the base
			// has finished.
			base.EndInit();
			Instance = this;
		}
	}

	//[ThemeBossRankConfig]
	public class ThemeBossRankConfig:RankBonusConfig
	{
		
		/// <summary>
		/// Group, Max and Min override RankBonusConfig members, so code holding a RankBonusConfig
		/// reference sees the loaded values.
		/// </summary>
		protected int m_Group;
		
		protected int m_Max;
		
		protected int m_Min;
		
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
		/// Max
		/// </summary>
 		public override int Max
		  {
		      get
			  {
			  	  // Max and Min are taken straight from their columns with no adjustment or
			  	  // cross-check in this class.
			  	  this.Initialize();
				  return m_Max;
			  }
			  protected set
			  {
			  	  this.m_Max = value;
			  }
		 }
		
		/// <summary>
		/// Min
		/// </summary>
 		public override int Min
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Min;
			  }
			  protected set
			  {
			  	  this.m_Min = value;
			  }
		 }
		
		/// <summary>
		/// Bonus1-道具ID
		/// </summary>
 		public int BonusId1
		  {
		      get
			  {
			  	  // The bonus getters come in numbered pairs, so BonusId2 goes with BonusNum2.
			  	  // Each holds whatever QueryInt returns for its cell, including slots the table
			  	  // leaves unused.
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


		 public ThemeBossRankConfig()
		 {
		 	// All five pairs make this row bonus-bearing, so the flag is true.
		 	this.m_HasBonus = true;
		 }



		/// <summary>
        /// 初始化
        /// </summary>
		public override bool Initialize()
		{
			// The guard returns false once m_Initialized is set, so the thirteen reads happen only
			// on passes that get past it.
			if (m_Initialized)
			{
				return false;
			}

            #region 普通属性
   			    // Group is read first, then Max and Min, then the five pairs, all with QueryInt.
   			    this.Group = base.QueryInt("Group");
   			    this.Max = base.QueryInt("Max");
   			    this.Min = base.QueryInt("Min");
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

   			// Hands back the base result only after every field has been assigned.
   			return base.Initialize();
   		}

	}
	#endregion
}
