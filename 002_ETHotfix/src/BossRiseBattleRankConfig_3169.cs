/*
 * Describes one rank-bonus table as a category plus a row class. The category reports the row type
 * and the resource path it is read from. The row class keeps nine integer columns and loads all of
 * them through QueryInt the first time any getter is used, because each getter calls Initialize
 * before returning its field. The category becomes reachable through the static Instance once its
 * EndInit completes.
 */
using System;
using System.Xml.Serialization;
using NLog;
using ETModel;


namespace ETHotfix
{
	[ConfigAttribute(ETModel.ConfigType.ScriptGeneral)]
	public class BossRiseBattleRankConfig_3169Category : RankGroupBonusConfigCategory
	{
		/// <summary>
		/// Stays null until EndInit runs. A later category object reaching EndInit overwrites it.
		/// </summary>
		public static BossRiseBattleRankConfig_3169Category Instance;
		public override Type ConfigType
		{
			 get { return typeof(BossRiseBattleRankConfig_3169); }
		}

		public override string ConfigFile
		{
			 get { return "Theme/BossRiseBattleRankConfig_3169"; }
		}

		/// <summary>
		/// Instance is assigned after base.EndInit returns, so readers never see a category whose
		/// base end-of-load work has not run.
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class BossRiseBattleRankConfig_3169 : RankBonusConfig
	{
		protected int m_Group;
		protected int m_Max;
		protected int m_Min;
		protected int m_BonusId1;
		protected int m_BonusNum1;
		protected int m_BonusId2;
		protected int m_BonusNum2;
		protected int m_BonusId3;
		protected int m_BonusNum3;

		public override int Group
		{
			get { Initialize(); return m_Group; }
			protected set { m_Group = value; }
		}
		  
		public override int Max
		{
			get { Initialize(); return m_Max; }
			protected set { m_Max = value; }
		}
		  
		public override int Min
		{
			get { Initialize(); return m_Min; }
			protected set { m_Min = value; }
		}
		  
		public int BonusId1
		{
			get { Initialize(); return m_BonusId1; }
			protected set { m_BonusId1 = value; }
		}
		  
		public int BonusNum1
		{
			get { Initialize(); return m_BonusNum1; }
			protected set { m_BonusNum1 = value; }
		}
		  
		public int BonusId2
		{
			get { Initialize(); return m_BonusId2; }
			protected set { m_BonusId2 = value; }
		}
		  
		public int BonusNum2
		{
			get { Initialize(); return m_BonusNum2; }
			protected set { m_BonusNum2 = value; }
		}
		  
		public int BonusId3
		{
			get { Initialize(); return m_BonusId3; }
			protected set { m_BonusId3 = value; }
		}
		  
		public int BonusNum3
		{
			get { Initialize(); return m_BonusNum3; }
			protected set { m_BonusNum3 = value; }
		}

		public BossRiseBattleRankConfig_3169()
		{
			m_HasBonus = true;
		}

		 public override bool Initialize()
		{
			// The guard makes Initialize idempotent: once m_Initialized is set, the call returns
			// false and re-reads nothing.
			if (m_Initialized) { return false; }

			// Setting through the protected setters cannot recurse, because only the getters call
			// Initialize.
			Group = QueryInt("Group");
			Max = QueryInt("Max");
			Min = QueryInt("Min");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			return base.Initialize();
		}
	}
}
