using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The spirit realm link attributes by the linked unit's force and the link quality (the key
	/// columns' names are guessed): the attributes (StarBuff1) and their values (StarValue1, divided by
	/// 100 for attributes that are not integers).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class SpiritRealmLinkAttrConfigCategory : ACategory<SpiritRealmLinkAttrConfig>
	{
		public static SpiritRealmLinkAttrConfigCategory Instance;

		protected Dictionary<(UnitForce, int), SpiritRealmLinkAttrConfig> m_Configs;

		/// <summary>
		/// The row of a force at a spirit realm link quality, or null.
		/// </summary>
		public SpiritRealmLinkAttrConfig GetConfig(UnitForce force, int quality)
		{
			return m_Configs.TryGetValue((force, quality), out var config) ? config : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			m_Configs = new Dictionary<(UnitForce, int), SpiritRealmLinkAttrConfig>();
			foreach (var config in dict.Values)
			{
				m_Configs[(config.Force, config.Quality)] = config;
			}
			Instance = this;
		}
	}

	public class SpiritRealmLinkAttrConfig : IConfig
	{
		protected UnitForce m_Force;
		protected int m_Quality;
		protected string[] m_StarBuff1;
		protected Fix64[] m_StarValue1;

		public UnitForce Force { get { Initialize(); return m_Force; } protected set { m_Force = value; } }
		public int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public string[] StarBuff1 { get { Initialize(); return m_StarBuff1; } protected set { m_StarBuff1 = value; } }
		public Fix64[] StarValue1 { get { Initialize(); return m_StarValue1; } protected set { m_StarValue1 = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Force = QueryEnum<UnitForce>("Force");
			Quality = QueryInt("Quality");
			StarBuff1 = QueryStringArrayS("StarBuff1");
			StarValue1 = QueryFix64ArrayS("StarValue1");
			return base.Initialize();
		}
	}
}
