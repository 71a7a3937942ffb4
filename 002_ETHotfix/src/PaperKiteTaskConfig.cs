/*
 * Pairs a category for PaperKite task rows with the row class itself. The category points
 * ThemeTaskConfigCategory at PaperKiteTaskConfig and the Theme/PaperKiteTaskConfig file, and
 * publishes itself through the static Instance when EndInit finishes. Each row reads Group,
 * TaskId, Cond and three bonus id/number pairs on its first property access, and skips the reads
 * once m_Initialized is set.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>活动任务配置</summary>
	[ConfigAttribute((int)ETModel.ConfigType.Config)]
	public class PaperKiteTaskConfigCategory: ThemeTaskConfigCategory
	{
		/// <summary>
		/// Set only in EndInit. It stays null until a category instance has finished initialising,
		/// and a second instance would replace the first.
		/// </summary>
		public static PaperKiteTaskConfigCategory Instance;
		public override System.Type ConfigType => typeof(PaperKiteTaskConfig);
		public override string ConfigFile => "Theme/PaperKiteTaskConfig";
		
		public override void EndInit()
		{
			base.EndInit();
			// Assigned after base.EndInit returns, so if the base call throws, Instance keeps its
			// earlier value.
			Instance = this;
		}
	}

	public class PaperKiteTaskConfig: ThemeTaskConfig
	{
		protected int m_Group;
		/// <summary>
		/// Group, TaskId and Cond override ThemeTaskConfig members, so reads made through the base
		/// type also go through Initialize here.
		/// </summary>
		public override int Group
		{
			get
			{
				Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}
		protected int m_TaskId;
		public override int TaskId
		{
			get
			{
				Initialize();
				return m_TaskId;
			}
			protected set
			{
				m_TaskId = value;
			}
		}
		/// <summary>条件</summary>
		protected int m_Cond;
		/// <summary>条件</summary>
		public override int Cond
		{
			get
			{
				Initialize();
				return m_Cond;
			}
			protected set
			{
				m_Cond = value;
			}
		}
		protected int m_BonusId1;
		public int BonusId1
		{
			get
			{
				Initialize();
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
				Initialize();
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
				Initialize();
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
				Initialize();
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
				Initialize();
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
				Initialize();
				return m_BonusNum3;
			}
			protected set
			{
				m_BonusNum3 = value;
			}
		}
		public PaperKiteTaskConfig(): base()
		{
			// m_HasBonus is true to match the three bonus pairs this row reads.
			m_HasBonus = true;
		}

		
		/// <summary>
		/// Reads nine columns in one pass: three scalars, then the three BonusId/BonusNum pairs.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized) {
				return false;
			}
			
			m_Group = QueryInt("Group");
			m_TaskId = QueryInt("TaskId");
			m_Cond = QueryInt("Cond");
			m_BonusId1 = QueryInt("BonusId1");
			m_BonusNum1 = QueryInt("BonusNum1");
			m_BonusId2 = QueryInt("BonusId2");
			m_BonusNum2 = QueryInt("BonusNum2");
			m_BonusId3 = QueryInt("BonusId3");
			m_BonusNum3 = QueryInt("BonusNum3");
			return base.Initialize();
		}
	}
}
