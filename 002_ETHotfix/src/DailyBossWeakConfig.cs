using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The daily boss weaknesses by boss id (the row's Id): the races (AddArray) that deal BuffValue
	/// percent more final damage, the boss's max hp and its attack and attack speed rises (in percent).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class DailyBossWeakConfigCategory : ACategory<DailyBossWeakConfig>
	{
		public static DailyBossWeakConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class DailyBossWeakConfig : IConfig
	{
		protected int[] m_AddArray;
		protected Fix64 m_BuffValue;
		protected long m_Hp;
		protected Fix64 m_AtkUp;
		protected Fix64 m_AtkSpeedUp;

		// UnitRace
		public int[] AddArray { get { Initialize(); return m_AddArray; } protected set { m_AddArray = value; } }
		public Fix64 BuffValue { get { Initialize(); return m_BuffValue; } protected set { m_BuffValue = value; } }
		public long Hp { get { Initialize(); return m_Hp; } protected set { m_Hp = value; } }
		// 百分比
		public Fix64 AtkUp { get { Initialize(); return m_AtkUp; } protected set { m_AtkUp = value; } }
		// 百分比
		public Fix64 AtkSpeedUp { get { Initialize(); return m_AtkSpeedUp; } protected set { m_AtkSpeedUp = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			AddArray = QueryIntArrayS("AddArray");
			BuffValue = QueryFix64("BuffValue");
			Hp = QueryLong("Hp");
			AtkUp = QueryFix64("AtkUp");
			AtkSpeedUp = QueryFix64("AtkSpeedUp");
			return base.Initialize();
		}
	}
}
