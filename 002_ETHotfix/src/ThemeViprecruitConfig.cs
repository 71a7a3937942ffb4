/*
 * Binds the "Theme/ThemeViprecruitConfig" table to the ThemeViprecruitConfig row type. Each row
 * holds Loops, No and Cond from the base class plus three bonus id/count pairs. Every getter runs
 * Initialize before returning, so the first property read pulls all nine columns. The category is
 * published as Instance at the end of EndInit.
 */
using System;
using ETModel;
namespace ETHotfix
{
	[ConfigAttribute(-1073741568)]
	public class ThemeViprecruitConfigCategory : ThemeConfigCategory
	{
		
		/// <summary>
		/// Static, so one reference is shared by all code. It is null until EndInit runs and is
		/// overwritten by any later EndInit.
		/// </summary>
		public static ThemeViprecruitConfigCategory Instance;
	
		public override Type ConfigType => typeof(ThemeViprecruitConfig);
		
		public override string ConfigFile => "Theme/ThemeViprecruitConfig";
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
	
	public class ThemeViprecruitConfig : ThemeConfig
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
		
		/// <summary>
		/// First of three bonus id/count pairs. Each id is paired with the count of the same
		/// number.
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
		
		public ThemeViprecruitConfig()
		{
			// This row type has bonus columns, so the base flag starts true.
			m_HasBonus = true;
		}
		
		public override bool Initialize()
		{
			// Rows that are already loaded return false here and keep their current values.
			if (m_Initialized)
				return false;
			
			// Column headers are looked up by these exact strings. A renamed header needs the
			// matching string changed here.
			Loops = this.QueryInt("Loops");
			No = this.QueryInt("No");
			Cond = this.QueryInt("Cond");
			BonusId1 = this.QueryInt("BonusId1");
			BonusNum1 = this.QueryInt("BonusNum1");
			BonusId2 = this.QueryInt("BonusId2");
			BonusNum2 = this.QueryInt("BonusNum2");
			BonusId3 = this.QueryInt("BonusId3");
			BonusNum3 = this.QueryInt("BonusNum3");
			return base.Initialize();
		}
	}
}
