using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The home guard assist by level (the row's Id): the score a boss kill sets.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class HomeGuardScoreConfigCategory : ACategory<HomeGuardScoreConfig>
	{
		public static HomeGuardScoreConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class HomeGuardScoreConfig : IConfig
	{
		protected int m_Score;

		public int Score { get { Initialize(); return m_Score; } protected set { m_Score = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Score = QueryInt("Score");
			return base.Initialize();
		}
	}
}
