using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The legion war mop-up levels (the row's Id; levels past MaxId use the last row): what the
	/// player's teams get.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionWarMopUpLvConfigCategory : ACategory<LegionWarMopUpLvConfig>
	{
		public static LegionWarMopUpLvConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LegionWarMopUpLvConfig : IConfig
	{
		protected Fix64 m_Atk;
		protected Fix64 m_Hp;
		protected Fix64 m_Def;
		protected Fix64 m_Res;

		public Fix64 Atk { get { Initialize(); return m_Atk; } protected set { m_Atk = value; } }
		public Fix64 Hp { get { Initialize(); return m_Hp; } protected set { m_Hp = value; } }
		public Fix64 Def { get { Initialize(); return m_Def; } protected set { m_Def = value; } }
		public Fix64 Res { get { Initialize(); return m_Res; } protected set { m_Res = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Atk = QueryFix64("Atk");
			Hp = QueryFix64("Hp");
			Def = QueryFix64("Def");
			Res = QueryFix64("Res");
			return base.Initialize();
		}
	}
}
