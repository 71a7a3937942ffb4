using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The engram forge item attributes by quality and star total (Level): the hero hp, attack and
	/// defend it gives (BaseAttr) and its special attributes (SpecialAttr with SpecialValue).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EngramForgeItemAttrConfigCategory : ACategory<EngramForgeItemAttrConfig>
	{
		public static EngramForgeItemAttrConfigCategory Instance;

		protected Dictionary<(int, int), EngramForgeItemAttrConfig> m_Levels;

		/// <summary>
		/// The row of an item quality at a star total (Level), or null.
		/// </summary>
		public EngramForgeItemAttrConfig GetConfig(int quality, int level)
		{
			return m_Levels.TryGetValue((quality, level), out var config) ? config : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			m_Levels = new Dictionary<(int, int), EngramForgeItemAttrConfig>();
			foreach (var config in dict.Values)
			{
				m_Levels[(config.Quality, config.Level)] = config;
			}
			Instance = this;
		}
	}

	public class EngramForgeItemAttrConfig : IConfig
	{
		protected int m_Quality;
		protected int m_Level;
		protected Fix64[] m_BaseAttr;
		protected string[] m_SpecialAttr;
		protected Fix64[] m_SpecialValue;

		public int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		// 英雄生命、攻击、防御
		public Fix64[] BaseAttr { get { Initialize(); return m_BaseAttr; } protected set { m_BaseAttr = value; } }
		public string[] SpecialAttr { get { Initialize(); return m_SpecialAttr; } protected set { m_SpecialAttr = value; } }
		public Fix64[] SpecialValue { get { Initialize(); return m_SpecialValue; } protected set { m_SpecialValue = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Quality = QueryInt("Quality");
			Level = QueryInt("Level");
			BaseAttr = QueryFix64ArrayS("BaseAttr");
			SpecialAttr = QueryStringArrayS("SpecialAttr");
			SpecialValue = QueryFix64ArrayS("SpecialValue");
			return base.Initialize();
		}
	}
}
