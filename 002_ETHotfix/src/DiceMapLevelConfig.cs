using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class DiceMapLevelConfigCategory : ACategory<DiceMapLevelConfig>
	{
		public static DiceMapLevelConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// One dice map level (its Id): the map it plays on and the experience it takes to reach it.
	/// </summary>
	public class DiceMapLevelConfig : IConfig
	{
		protected int m_Map;
		protected int m_Exp;

		public int Map { get { Initialize(); return m_Map; } protected set { m_Map = value; } }
		public int Exp { get { Initialize(); return m_Exp; } protected set { m_Exp = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Map = QueryInt("Map");
			Exp = QueryInt("Exp");
			return base.Initialize();
		}
	}
}
