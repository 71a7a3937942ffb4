using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The ladder's weekly rewards: each tier (the row's Id) pays BonusNum1 of BonusId1 once the
	/// season's battles reach NeedValue.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LadderWeeklyBonusConfigCategory : ACategory<LadderWeeklyBonusConfig>
	{
		public static LadderWeeklyBonusConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LadderWeeklyBonusConfig : IConfig
	{
		protected int m_NeedValue;
		protected int m_BonusId1;
		protected int m_BonusNum1;

		public int NeedValue { get { Initialize(); return m_NeedValue; } protected set { m_NeedValue = value; } }
		public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
		public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			NeedValue = QueryInt("NeedValue");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			return base.Initialize();
		}
	}
}
