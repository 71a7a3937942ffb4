/*
 * Couples a category with a row class for one theme task table. The category reports the row type
 * and its resource path. Each row has eleven integer columns: five overriding ThemeTaskConfig
 * members and three bonus id and count pairs. The columns load lazily: every getter calls
 * Initialize, which on its first run copies all of them from the row with QueryInt. The category
 * is exposed through static Instance after EndInit.
 */
using System;
using System.Xml.Serialization;
using NLog;
using ETModel;


namespace ETHotfix
{
	[ConfigAttribute(ETModel.ConfigType.Category)]
	public class BossRiseBattleTaskConfig_3180Category : ThemeTaskConfigCategory
	{
		/// <summary>
		/// Stays null before EndInit. It holds the category object that ran EndInit most recently.
		/// </summary>
		public static BossRiseBattleTaskConfig_3180Category Instance;
		public override Type ConfigType
		{
			 get { return typeof(BossRiseBattleTaskConfig_3180); }
		}

		public override string ConfigFile
		{
			 get { return "Theme/BossRiseBattleTaskConfig_3180"; }
		}

		/// <summary>
		/// The category is assigned to Instance only after base.EndInit has returned.
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class BossRiseBattleTaskConfig_3180 : ThemeTaskConfig
	{
		protected int m_No;
		protected int m_TaskId;
		protected int m_Cond;
		protected int m_TaskArg;
		protected int m_Reset;
		protected int m_BonusId1;
		protected int m_BonusNum1;
		protected int m_BonusId2;
		protected int m_BonusNum2;
		protected int m_BonusId3;
		protected int m_BonusNum3;

		/// <summary>
		/// Overridden so code working with the ThemeTaskConfig base type reads the loaded value.
		/// TaskId, Cond, TaskArg and Reset follow the same pattern.
		/// </summary>
		public override int No
		{
			get { Initialize(); return m_No; }
			protected set { m_No = value; }
		}
		  
		public override int TaskId
		{
			get { Initialize(); return m_TaskId; }
			protected set { m_TaskId = value; }
		}
		  
		public override int Cond
		{
			get { Initialize(); return m_Cond; }
			protected set { m_Cond = value; }
		}
		  
		public override int TaskArg
		{
			get { Initialize(); return m_TaskArg; }
			protected set { m_TaskArg = value; }
		}
		  
		public override int Reset
		{
			get { Initialize(); return m_Reset; }
			protected set { m_Reset = value; }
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

		public BossRiseBattleTaskConfig_3180()
		{
			m_HasBonus = true;
		}

		 public override bool Initialize()
		{
			// If m_Initialized is already true, nothing is read again and the call returns false.
			if (m_Initialized) { return false; }

			// The setters write straight to the fields and skip Initialize, which rules out
			// recursion while loading.
			No = QueryInt("No");
			TaskId = QueryInt("TaskId");
			Cond = QueryInt("Cond");
			TaskArg = QueryInt("TaskArg");
			Reset = QueryInt("Reset");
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
