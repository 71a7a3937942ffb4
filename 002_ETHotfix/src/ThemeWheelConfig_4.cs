/*
 * Binds the "Theme/ThemeWheelConfig_4" table to ThemeWheelConfig_4, whose rows hold No, Cond and
 * Cond2. The first getter call runs Initialize, which fills every field and then returns the
 * result of base.Initialize. Instance is assigned once base EndInit is done.
 */
using System;
using ETModel;
namespace ETHotfix
{
	[ConfigAttribute(-1073741568)]
	public class ThemeWheelConfig_4Category : ThemeConfigCategory
	{
		
		public static ThemeWheelConfig_4Category Instance;
	
		public override Type ConfigType => typeof(ThemeWheelConfig_4);
		
		public override string ConfigFile => "Theme/ThemeWheelConfig_4";
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
	
	public class ThemeWheelConfig_4 : ThemeConfig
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
		
		public ThemeWheelConfig_4()
		{
			// No bonus columns here, so the base flag is false.
			m_HasBonus = false;
		}
		
		public override bool Initialize()
		{
			// Once m_Initialized is set, returns false and leaves the fields unchanged.
			if (m_Initialized)
				return false;
			
			No = this.QueryInt("No");
			Cond = this.QueryInt("Cond");
			Cond2 = this.QueryInt("Cond2");
			return base.Initialize();
		}
	}
}
