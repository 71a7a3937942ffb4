/*
 * Loads "TrialLineupConfig" into rows of five integers: StoreyArr, Summoner, Mage, Archer and
 * Guardian. The category publishes itself as Instance after base.EndInit, and each row fills all
 * five fields on the first getter call.
 */
using System;
using ETModel;

namespace  ETHotfix
{
	
	[ConfigAttribute(-1073741568)]
	public class TrialLineupConfigCategory : ACategory<TrialLineupConfig>
	{
		
		public static TrialLineupConfigCategory Instance;
		
		public override Type ConfigType
		{
			get
			{
				return typeof(TrialLineupConfig);
			}
		}
		
		public override string ConfigFile
		{
			get
			{
				return "TrialLineupConfig";
			}
		}
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class TrialLineupConfig : IConfig
        {

        /// <summary>
        /// StoreyArr holds one int and is read with QueryInt, like the other four columns.
        /// </summary>
        protected int m_StoreyArr;
		/// <summary>
		/// 层数,StoreyArr
		/// </summary>
		public int StoreyArr
		{
			get
			{
				this.Initialize();
				return m_StoreyArr;
			}
			protected set
			{
				m_StoreyArr = value;
			}
		}

		protected int m_Summoner;
		/// <summary>
		/// 召唤师,Summoner
		/// </summary>
		public int Summoner
		{
			get
			{
				this.Initialize();
				return m_Summoner;
			}
			protected set
			{
				m_Summoner = value;
			}
		}

		protected int m_Mage;
		/// <summary>
		/// 魔术师,Mage
		/// </summary>
		public int Mage
		{
			get
			{
				this.Initialize();
				return m_Mage;
			}
			protected set
			{
				m_Mage = value;
			}
		}

		protected int m_Archer;
		/// <summary>
		/// 弓箭手,Archer
		/// </summary>
		public int Archer
		{
			get
			{
				this.Initialize();
				return m_Archer;
			}
			protected set
			{
				m_Archer = value;
			}
		}

		protected int m_Guardian;
		/// <summary>
		/// 守护神,Guardian
		/// </summary>
		public int Guardian
		{
			get
			{
				this.Initialize();
				return m_Guardian;
			}
			protected set
			{
				m_Guardian = value;
			}
		}

		/// <summary>
		/// The m_HasBonus flag is false; this row type declares no bonus columns.
		/// </summary>
		public TrialLineupConfig()
		{
			m_HasBonus = false;
		}

		/// <summary>
		/// Once m_Initialized is set, this returns false; otherwise it copies the five columns and
		/// returns base.Initialize's result. Getters must not be read in here, since each one would
		/// call back into this method before the flag is set.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			this.StoreyArr = base.QueryInt("StoreyArr");
			this.Summoner = base.QueryInt("Summoner");
			this.Mage = base.QueryInt("Mage");
			this.Archer = base.QueryInt("Archer");
			this.Guardian = base.QueryInt("Guardian");
			return base.Initialize();
		}
	}
}
