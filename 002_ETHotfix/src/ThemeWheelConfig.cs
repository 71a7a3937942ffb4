/*
 * Binds the "Theme/ThemeWheelConfig" table to the ThemeWheelConfig row type, which reads only No,
 * Cond and Cond2. Any getter calls Initialize first, so the first read loads all three columns.
 * The category sets the static Instance after its base EndInit.
 */
using System;
using ETModel;
namespace ETHotfix
{
	[ConfigAttribute(-1073741568)]
	public class ThemeWheelConfigCategory : ThemeConfigCategory
	{
		
		public static ThemeWheelConfigCategory Instance;
	
		public override Type ConfigType => typeof(ThemeWheelConfig);
		
		public override string ConfigFile => "Theme/ThemeWheelConfig";
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
	
	public class ThemeWheelConfig : ThemeConfig
	{
		protected int m_No;
		
		public override int No
		{
			get
			{
				this.Initialize();
				return m_No;
			}

			protected set
			{
				m_No = value;
			}
		}
		
		protected int m_Cond;
		
		public override int Cond
		{
			get
			{
				this.Initialize();
				return m_Cond;
			}

			protected set
			{
				m_Cond = value;
			}
		}
		
		protected int m_Cond2;
		
		public override int Cond2
		{
			get
			{
				this.Initialize();
				return m_Cond2;
			}

			protected set
			{
				m_Cond2 = value;
			}
		}
		
		public ThemeWheelConfig()
		{
			// Wheel rows have no bonus columns, so the base flag is set to false.
			m_HasBonus = false;
		}
		
		public override bool Initialize()
		{
			// Returns false without re-reading once m_Initialized is set.
			if (m_Initialized)
				return false;
			
			No = this.QueryInt("No");
			Cond = this.QueryInt("Cond");
			Cond2 = this.QueryInt("Cond2");
			return base.Initialize();
		}
	}
}
