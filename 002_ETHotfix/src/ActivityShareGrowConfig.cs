using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 全服分享任务的成长值：某活动在开服第 Day 天加到全服充值进度上的值。
	/// The column names (ActivityId, Day, GrowValue) are guessed from the callers.
	/// </summary>
	public class ActivityShareGrowConfig : IConfig
	{
		protected int m_ActivityId;
		protected int m_Day;
		protected int m_GrowValue;

		public int ActivityId { get { Initialize(); return m_ActivityId; } protected set { m_ActivityId = value; } }
		public int Day { get { Initialize(); return m_Day; } protected set { m_Day = value; } }

		public int GetGrowValue()
		{
			Initialize();
			return m_GrowValue;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ActivityId = QueryInt("ActivityId");
			Day = QueryInt("Day");
			m_GrowValue = QueryInt("GrowValue");
			return base.Initialize();
		}
	}
}
