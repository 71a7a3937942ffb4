/*
 * Binds Theme/ThemeFreeHeroTaskConfig to a task row type with number, task id, condition, task
 * argument, one bonus pair and a seed column. The category derives from ThemeTaskConfigCategory
 * and names the row type and file. It sets the static Instance once base.EndInit has run. Rows
 * read all their columns on the first property access.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ThemeFreeHeroTaskConfigCategory: ThemeTaskConfigCategory
	{
		public static ThemeFreeHeroTaskConfigCategory Instance;
		
		public override Type ConfigType{get{return typeof(ThemeFreeHeroTaskConfig);}}
		public override string ConfigFile{get{return "Theme/ThemeFreeHeroTaskConfig";}}
		
		
		public override void EndInit()
		{
			base.EndInit();
			// Instance is null until this runs. The category instance that finishes EndInit last
			// is the one kept.
			Instance = this;
		}
	}
	
	public class ThemeFreeHeroTaskConfig : ThemeTaskConfig
	{
		protected int m_No;
		protected int m_TaskId;
		protected int m_Cond;
		protected int m_TaskArg;
		protected int m_BonusId1;
		protected int m_BonusNum1;
		protected int m_Seed1;

		public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
		public override int TaskId { get { Initialize(); return m_TaskId; } protected set { m_TaskId = value; } }
		public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
		public override int TaskArg { get { Initialize(); return m_TaskArg; } protected set { m_TaskArg = value; } }
		public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
		public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }
		public int Seed1 { get { Initialize(); return m_Seed1; } protected set { m_Seed1 = value; } }

		public ThemeFreeHeroTaskConfig()
		{
			// m_HasBonus is true for every row of this type from construction on.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// A second call skips all reads and returns false, so later getter calls do no loading
			// work.
			if (m_Initialized) return false;
			No = QueryInt("No");
			TaskId = QueryInt("TaskId");
			Cond = QueryInt("Cond");
			TaskArg = QueryInt("TaskArg");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			// Seed1, like the bonus pair, is not an override, so it is reachable only through this
			// concrete type.
			Seed1 = QueryInt("Seed1");
			return base.Initialize();
		}
	}
}
