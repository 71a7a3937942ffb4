using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The legion by level (the row's Id): how many vice leaders it may have.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionLevelConfigCategory : ACategory<LegionLevelConfig>
	{
		public static LegionLevelConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LegionLevelConfig : IConfig
	{
		protected int m_ViceLeader;

		public int ViceLeader { get { Initialize(); return m_ViceLeader; } protected set { m_ViceLeader = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ViceLeader = QueryInt("ViceLeader");
			return base.Initialize();
		}
	}
}
