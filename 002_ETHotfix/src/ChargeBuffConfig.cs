using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The charge buff tiers (the row's Id, from 1): the total charge that reaches a tier (Pay), the
	/// summon battles it serves (Times) and its buff (Value).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ChargeBuffConfigCategory : ACategory<ChargeBuffConfig>
	{
		public static ChargeBuffConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ChargeBuffConfig : IConfig
	{
		protected int m_Pay;
		protected int m_Times;
		protected Fix64 m_Value;

		public int Pay { get { Initialize(); return m_Pay; } protected set { m_Pay = value; } }
		public int Times { get { Initialize(); return m_Times; } protected set { m_Times = value; } }
		public Fix64 Value { get { Initialize(); return m_Value; } protected set { m_Value = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Pay = QueryInt("Pay");
			Times = QueryInt("Times");
			Value = QueryFix64("Value");
			return base.Initialize();
		}
	}
}
