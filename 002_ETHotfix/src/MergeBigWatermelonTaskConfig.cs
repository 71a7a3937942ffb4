/*
 * Registers the merge-game task table and defines its row type. The category names
 * MergeBigWatermelonTaskConfig and its path, then stores itself in Instance after base.EndInit.
 * Each row lazily reads Group, TaskId, Cond and three id/count reward slots on its first property
 * access. The values go through protected setters, so the Initialize call inside each getter is
 * not re-entered.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class MergeBigWatermelonTaskConfigCategory : ThemeTaskConfigCategory
	{
		/// <summary>
		/// Typed static handle. It stays null until EndInit has run.
		/// </summary>
		public new static MergeBigWatermelonTaskConfigCategory Instance;

		public override Type ConfigType => typeof(MergeBigWatermelonTaskConfig);

		public override string ConfigFile => "Theme/MergeBigWatermelonTaskConfig";

		public override void EndInit()
		{
			base.EndInit();
			// Set after the base category's EndInit has returned.
			Instance = this;
		}
	}

	public class MergeBigWatermelonTaskConfig : ThemeTaskConfig
	{
		protected int m_Group;

		protected int m_TaskId;

		protected int m_Cond;

		protected int m_BonusId1;

		protected int m_BonusNum1;

		protected int m_BonusId2;

		protected int m_BonusNum2;

		protected int m_BonusId3;

		protected int m_BonusNum3;

		public override int Group
		{
			get
			{
				// Any getter triggers the one-time load of all nine columns.
				Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}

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

		public MergeBigWatermelonTaskConfig()
			: base()
		{
			// Reward flag set before the first lazy load.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
			{
				// Repeat calls return false and keep the values already stored.
				return false;
			}
			// Columns are looked up by name. This row reads Group, TaskId and Cond before the
			// reward slots.
			Group = QueryInt("Group");
			TaskId = QueryInt("TaskId");
			Cond = QueryInt("Cond");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			// Base initialization happens once the nine fields are filled.
			return base.Initialize();
		}
	}
}
