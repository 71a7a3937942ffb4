using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The relic draw milestones (the row's Id; the last row's Count is a full cycle): the draws that
	/// reach one and its rewards (the bonus columns).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class RelicDrawAccuConfigCategory : ACategory<RelicDrawAccuConfig>
	{
		public static RelicDrawAccuConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class RelicDrawAccuConfig : IConfig
	{
		protected int m_Count;

		public int Count { get { Initialize(); return m_Count; } protected set { m_Count = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Count = QueryInt("Count");
			return base.Initialize();
		}
	}
}
