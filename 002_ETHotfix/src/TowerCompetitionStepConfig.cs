/*
 * Defines rows that each carry a Group, Min and Max value and three bonus id/count pairs. The
 * category, derived from RankGroupBonusConfigCategory, points at
 * "Theme/TowerCompetitionStepConfig" and publishes itself as Instance in EndInit. Each getter
 * parses the whole row through Initialize on first use.
 */
using System;
using ETModel;

namespace  ETHotfix
{
	
	[Config(1073742080)]
	public class TowerCompetitionStepConfigCategory : RankGroupBonusConfigCategory
	{
		
		public static TowerCompetitionStepConfigCategory Instance;
		
		public override Type ConfigType
		{
			get
			{
				return typeof(TowerCompetitionStepConfig);
			}
		}
		
		public override string ConfigFile
		{
			get
			{
				return "Theme/TowerCompetitionStepConfig";
			}
		}
		
		public override void EndInit()
		{
			base.EndInit();
			TowerCompetitionStepConfigCategory.Instance = this;
		}
	}

	public class TowerCompetitionStepConfig : RankBonusConfig
	{
		/// <summary>
		/// Group, Max and Min override RankBonusConfig members, so base-class code that reads them
		/// also goes through this row's lazy parse.
		/// </summary>
		protected int m_Group;
		public override int Group
		{
			get
			{
				this.Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}

		protected int m_Max;
		public override int Max
		{
			get
			{
				this.Initialize();
				return m_Max;
			}
			protected set
			{
				m_Max = value;
			}
		}

		protected int m_Min;
		public override int Min
		{
			get
			{
				this.Initialize();
				return m_Min;
			}
			protected set
			{
				m_Min = value;
			}
		}

		/// <summary>
		/// There are three pairs here, not five: BonusIdN goes with BonusNumN for N from 1 to 3.
		/// </summary>
		protected int m_BonusId1;
		public int BonusId1
		{
			get
			{
				this.Initialize();
				return m_BonusId1;
			}
			protected set
			{
				m_BonusId1 = value;
			}
		}

		protected int m_BonusNum1;
		public int BonusNum1
		{
			get
			{
				this.Initialize();
				return m_BonusNum1;
			}
			protected set
			{
				m_BonusNum1 = value;
			}
		}

		protected int m_BonusId2;
		public int BonusId2
		{
			get
			{
				this.Initialize();
				return m_BonusId2;
			}
			protected set
			{
				m_BonusId2 = value;
			}
		}

		protected int m_BonusNum2;
		public int BonusNum2
		{
			get
			{
				this.Initialize();
				return m_BonusNum2;
			}
			protected set
			{
				m_BonusNum2 = value;
			}
		}

		protected int m_BonusId3;
		public int BonusId3
		{
			get
			{
				this.Initialize();
				return m_BonusId3;
			}
			protected set
			{
				m_BonusId3 = value;
			}
		}

		protected int m_BonusNum3;
		public int BonusNum3
		{
			get
			{
				this.Initialize();
				return m_BonusNum3;
			}
			protected set
			{
				m_BonusNum3 = value;
			}
		}

		public TowerCompetitionStepConfig()
		{
			m_HasBonus = true;
		}

		/// <summary>
		/// Values are taken as stored; nothing here checks that Min is not above Max. Once
		/// m_Initialized is set, this returns false without reading; otherwise it returns
		/// base.Initialize's result.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			this.Group = base.QueryInt("Group");
			this.Max = base.QueryInt("Max");
			this.Min = base.QueryInt("Min");
			this.BonusId1 = base.QueryInt("BonusId1");
			this.BonusNum1 = base.QueryInt("BonusNum1");
			this.BonusId2 = base.QueryInt("BonusId2");
			this.BonusNum2 = base.QueryInt("BonusNum2");
			this.BonusId3 = base.QueryInt("BonusId3");
			this.BonusNum3 = base.QueryInt("BonusNum3");
			return base.Initialize();
		}
	}
}
