using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The castle engine's steps: each row adds up to two hero attributes once the engine reaches
	/// its level (ExtTeamAttrHelper.RefreshEngineAttr adds every step the level meets).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EngineStepConfigCategory : ACategory<EngineStepConfig>
	{
		public static EngineStepConfigCategory Instance;

		/// <summary>
		/// The steps whose level lv has reached.
		/// </summary>
		public List<EngineStepConfig> GetCompliances(int lv)
		{
			var list = new List<EngineStepConfig>();
			foreach (EngineStepConfig config in dict.Values)
			{
				if (config.Level <= lv)
					list.Add(config);
			}
			return list;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class EngineStepConfig : IConfig
	{
		protected int m_Level;
		protected string m_Attr1;
		protected Fix64 m_Value1;
		protected string m_Attr2;
		protected Fix64 m_Value2;

		// 达到该引擎等级生效（列名为推测）
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public string Attr1 { get { Initialize(); return m_Attr1; } protected set { m_Attr1 = value; } }
		public Fix64 Value1 { get { Initialize(); return m_Value1; } protected set { m_Value1 = value; } }
		public string Attr2 { get { Initialize(); return m_Attr2; } protected set { m_Attr2 = value; } }
		public Fix64 Value2 { get { Initialize(); return m_Value2; } protected set { m_Value2 = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Level = QueryInt("Level");
			Attr1 = QueryString("Attr1");
			Value1 = QueryFix64("Value1");
			Attr2 = QueryString("Attr2");
			Value2 = QueryFix64("Value2");
			return base.Initialize();
		}
	}
}
