using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The legion war achievements of a legion (the row's Id): the legion's wins they take (Times)
	/// and their rewards (the bonus columns).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionWarLegionAchieveConfigCategory : ACategory<LegionWarLegionAchieveConfig>
	{
		public static LegionWarLegionAchieveConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LegionWarLegionAchieveConfig : IConfig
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
