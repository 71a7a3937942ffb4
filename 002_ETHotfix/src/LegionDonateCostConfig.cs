using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The legion donations (the row's Id): how many a day (MaxTimes), what the n-th costs
	/// (CostCount[n] of CostItem), the legion exp it adds and its rewards (the bonus columns).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionDonateCostConfigCategory : ACategory<LegionDonateCostConfig>
	{
		public static LegionDonateCostConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LegionDonateCostConfig : IConfig
	{
		protected int m_MaxTimes;
		protected int m_CostItem;
		protected int[] m_CostCount;
		protected int m_Exp;

		public int MaxTimes { get { Initialize(); return m_MaxTimes; } protected set { m_MaxTimes = value; } }
		public int CostItem { get { Initialize(); return m_CostItem; } protected set { m_CostItem = value; } }
		// 按第几次
		public int[] CostCount { get { Initialize(); return m_CostCount; } protected set { m_CostCount = value; } }
		public int Exp { get { Initialize(); return m_Exp; } protected set { m_Exp = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			MaxTimes = QueryInt("MaxTimes");
			CostItem = QueryInt("CostItem");
			CostCount = QueryIntArrayS("CostCount");
			Exp = QueryInt("Exp");
			return base.Initialize();
		}
	}
}
