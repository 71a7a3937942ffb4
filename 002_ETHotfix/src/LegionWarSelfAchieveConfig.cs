using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The legion war achievements of a member (the row's Id): the wins they take (Times) and their
	/// rewards (the bonus columns).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionWarSelfAchieveConfigCategory : ACategory<LegionWarSelfAchieveConfig>
	{
		public static LegionWarSelfAchieveConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LegionWarSelfAchieveConfig : IConfig
	{
		protected int m_Times;

		public int Times { get { Initialize(); return m_Times; } protected set { m_Times = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Times = QueryInt("Times");
			return base.Initialize();
		}
	}
}
