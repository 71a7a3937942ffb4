/*
 * Pairs a category that loads the "Theme/TimeMemoryConfig_3200" table with its row type, which
 * lazily reads only Loops, No and Name. The category publishes itself in EndInit, and its Instance
 * getter runs the category's Initialize on every read.
 */
using System;
using ETModel;

namespace  ETHotfix
{
	
	[Config(-1073741568)]
	public class TimeMemoryConfig_3200Category : ThemeConfigCategory
	{
		
		private static TimeMemoryConfig_3200Category s_Instance;
		
		public static TimeMemoryConfig_3200Category Instance
		{
			get
			{
				// s_Instance is null until EndInit has run, so reading Instance earlier throws
				// NullReferenceException.
				s_Instance.Initialize();
				return s_Instance;
			}
		}
		
		public override Type ConfigType
		{
			get
			{
				return typeof(TimeMemoryConfig_3200);
			}
		}
		
		public override string ConfigFile
		{
			get
			{
				return "Theme/TimeMemoryConfig_3200";
			}
		}
		
		public override void EndInit()
		{
			// s_Instance is assigned only after base.EndInit returns; if that call throws, the
			// static stays unset.
			base.EndInit();
			s_Instance = this;
		}
	}

	public class TimeMemoryConfig_3200 : ThemeConfig
	{
		protected int m_Loops;
		public override int Loops
		{
			get
			{
				this.Initialize();
				return m_Loops;
			}
			protected set
			{
				m_Loops = value;
			}
		}
		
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
		
		protected string m_Name;
		public override string Name
		{
			get
			{
				this.Initialize();
				return m_Name;
			}
			protected set
			{
				m_Name = value;
			}
		}
		
		public TimeMemoryConfig_3200()
		{
			m_HasBonus = true;
		}
		
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			this.Loops = base.QueryInt("Loops");
			this.No = base.QueryInt("No");
			this.Name = base.QueryString("Name");
			return base.Initialize();
		}
	}
}
