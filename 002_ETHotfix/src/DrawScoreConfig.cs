using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The draw score boxes (the row's Id; the last row's Score is a full cycle): the score that opens
	/// one and its rewards (the bonus columns).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class DrawScoreConfigCategory : ACategory<DrawScoreConfig>
	{
		public static DrawScoreConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class DrawScoreConfig : IConfig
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
