/*
 * Loads the soul box score table as a config category, which EndInit publishes as the static
 * Instance; each row reads its Score column only when first accessed.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The soul box scores by key (the row's Id).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class SoulBoxScoreConfigCategory : ACategory<SoulBoxScoreConfig>
	{
		public static SoulBoxScoreConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class SoulBoxScoreConfig : IConfig
	{
		protected int m_Score;

		public int Score { get { Initialize(); return m_Score; } protected set { m_Score = value; } }

		public override bool Initialize()
		{
			// A row already read returns false, so Score is queried once.
			if (m_Initialized)
				return false;
			Score = QueryInt("Score");
			return base.Initialize();
		}
	}
}
