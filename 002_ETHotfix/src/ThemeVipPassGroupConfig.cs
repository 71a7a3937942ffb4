/*
 * Binds the "Theme/ThemeVipPassGroupConfig" table to the ThemeVipPassGroupConfig row type, whose
 * nine columns are Loops, No, Cond and three bonus id/count pairs. Any getter calls Initialize
 * first, which reads every column in one pass. The category becomes reachable through Instance
 * once its base EndInit is done.
 */
using System;
using ETModel;
namespace ETHotfix
{
	[ConfigAttribute(-1073741568)]
	public class ThemeVipPassGroupConfigCategory : ThemeConfigCategory
	{
		
		/// <summary>
		/// Null before EndInit. The last category object to finish EndInit is the one held here.
		/// </summary>
		public static ThemeVipPassGroupConfigCategory Instance;
	
		public override Type ConfigType => typeof(ThemeVipPassGroupConfig);
		
		public override string ConfigFile => "Theme/ThemeVipPassGroupConfig";
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
	
	public class ThemeVipPassGroupConfig : ThemeConfig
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
		/// This row type has only three bonus pairs, against five in ThemeVipPassConfig.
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
		
		public ThemeVipPassGroupConfig()
		{
			// Bonus columns are present, so the base flag is set to true when the row is built.
			m_HasBonus = true;
		}
		
		public override bool Initialize()
		{
			// When m_Initialized is already set, no column is re-read and the call reports false.
			if (m_Initialized)
				return false;
			
			// Header names here must match the table exactly. The values go through the protected
			// setters, which do not call back into Initialize.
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
