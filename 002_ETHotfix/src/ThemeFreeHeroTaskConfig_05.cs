/*
 * Binds Theme/ThemeFreeHeroTaskConfig_05 to a task row type with number, task id, condition, task
 * argument, one bonus pair and a seed column. The category extends ThemeTaskConfigCategory and
 * supplies the row type and file. It publishes the static Instance after base.EndInit. Each row
 * loads every column the first time any property is read.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ThemeFreeHeroTaskConfig_05Category: ThemeTaskConfigCategory
	{
		public static ThemeFreeHeroTaskConfig_05Category Instance;
		
		public override Type ConfigType{get{return typeof(ThemeFreeHeroTaskConfig_05);}}
		public override string ConfigFile{get{return "Theme/ThemeFreeHeroTaskConfig_05";}}
		
		
		public override void EndInit()
		{
			base.EndInit();
			// Instance stays null until base.EndInit returns. A later category instance that
			// finishes EndInit replaces it.
			Instance = this;
		}
	}
	
	public class ThemeFreeHeroTaskConfig_05 : ThemeTaskConfig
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

		public ThemeFreeHeroTaskConfig_05()
		{
			// The inherited m_HasBonus flag is true on every row of this type before any column is
			// read.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// Once the row is loaded, this returns false and reads nothing. Getters therefore cost
			// only this check after their first use.
			if (m_Initialized) return false;
			No = QueryInt("No");
			TaskId = QueryInt("TaskId");
			Cond = QueryInt("Cond");
			TaskArg = QueryInt("TaskArg");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			// Seed1 and the bonus pair are not overrides, so they can be read only through this
			// concrete type.
			Seed1 = QueryInt("Seed1");
			return base.Initialize();
		}
	}
}
