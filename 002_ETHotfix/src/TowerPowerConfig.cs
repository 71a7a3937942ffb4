/*
 * Loads "TowerPowerConfig", with no subfolder, unlike the Theme and Shop tables. Each row holds a
 * single 64-bit Power value, read lazily on first access.
 */
using System;
using ETModel;

namespace  ETHotfix
{
    /// <summary>
    /// Power,战力
    /// </summary>
	[ConfigAttribute(-1073741568)]
	public class TowerPowerConfigCategory : ACategory<TowerPowerConfig>
	{
		
		public static TowerPowerConfigCategory Instance;
		
		public override Type ConfigType
		{
			get
			{
				return typeof(TowerPowerConfig);
			}
		}
		
		public override string ConfigFile
		{
			get
			{
				return "TowerPowerConfig";
			}
		}
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class TowerPowerConfig : IConfig
        {

		protected long m_Power;
		/// <summary>
		/// 战力,Power
		/// </summary>
		public long Power
		{
			get
			{
				this.Initialize();
				return m_Power;
			}
			protected set
			{
				m_Power = value;
			}
		}

		public TowerPowerConfig()
		{
			m_HasBonus = false;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			// QueryLong keeps Power as a long, so values beyond the int range are not cut down
			// here.
			this.Power = base.QueryLong("Power");
			return base.Initialize();
		}
	}
}
