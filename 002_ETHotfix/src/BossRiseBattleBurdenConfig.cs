using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The boss rise burdens (the row's Id, from 1 to their count): Type 1 raises the player camp's
	/// Key by Value, 2 drops the race bonus, 3 raises the enemy's.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class BossRiseBattleBurdenConfigCategory : ACategory<BossRiseBattleBurdenConfig>
	{
		public static BossRiseBattleBurdenConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class BossRiseBattleBurdenConfig : IConfig
	{
		protected int m_Type;
		protected string m_Key;
		protected int m_Value;

		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public string Key { get { Initialize(); return m_Key; } protected set { m_Key = value; } }
		public int Value { get { Initialize(); return m_Value; } protected set { m_Value = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			Key = QueryString("Key");
			Value = QueryInt("Value");
			return base.Initialize();
		}
	}
}
