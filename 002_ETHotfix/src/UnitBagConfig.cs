/*
 * Loads "Unit/UnitBagConfig" into rows of two integers, Upper and Diamond. The category publishes
 * itself as Instance after base.EndInit, and each row parses both columns on its first getter
 * call.
 */
using System;
using ETModel;

namespace  ETHotfix
{
	
	/// <summary>
	/// UnitBagConfig
	/// </summary>
	[Config(-1073741568)]
	public class UnitBagConfigCategory : ACategory<UnitBagConfig>
	{
		
		public static UnitBagConfigCategory Instance;
		public override Type ConfigType
		{
			get
			{
				return typeof(UnitBagConfig);
			}
		}
		
		public override string ConfigFile
		{
			get
			{
				return "Unit/UnitBagConfig";
			}
		}
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

    public class UnitBagConfig : IConfig
    {

        protected int m_Upper;
		/// <summary>
		/// 上限,Upper
		/// </summary>
		public int Upper
		{
			get
			{
				this.Initialize();
				return m_Upper;
			}
			protected set
			{
				m_Upper = value;
			}
		}

		protected int m_Diamond;
        /// <summary>
        /// 钻石消耗,Diamond
        /// </summary>
        public int Diamond
		{
			get
			{
				this.Initialize();
				return m_Diamond;
			}
			protected set
			{
				m_Diamond = value;
			}
		}

		public UnitBagConfig()
		{
			m_HasBonus = false;
		}

		/// <summary>
		/// Once m_Initialized is set, this returns false without reading; otherwise it fills Upper
		/// and Diamond and returns base.Initialize's result.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			this.Upper = base.QueryInt("Upper");
			this.Diamond = base.QueryInt("Diamond");
			return base.Initialize();
		}
	}
}
