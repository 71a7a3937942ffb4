using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The ark shape score boxes (the row's Id; MaxId is the last of a cycle): the score that opens
	/// one and its rewards (the bonus columns).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ShapeScoreConfigCategory : ACategory<ShapeScoreConfig>
	{
		public static ShapeScoreConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ShapeScoreConfig : IConfig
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
