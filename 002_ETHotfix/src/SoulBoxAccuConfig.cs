using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The soul box milestones (the row's Id, from 1; the last row's Count is a full cycle): the
	/// accumulated score that reaches one and its rewards (the bonus columns).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class SoulBoxAccuConfigCategory : ACategory<SoulBoxAccuConfig>
	{
		public static SoulBoxAccuConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class SoulBoxAccuConfig : IConfig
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
