using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The castle peak task rewards (the row's Id): reached at Region with Score (from region 7 on
	/// the god score counts) and paid as the bonus columns.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CastlePeakTaskRewardConfigCategory : ACategory<CastlePeakTaskRewardConfig>
	{
		public static CastlePeakTaskRewardConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CastlePeakTaskRewardConfig : IConfig
	{
		protected int m_Region;
		protected int m_Score;

		public int Region { get { Initialize(); return m_Region; } protected set { m_Region = value; } }
		public int Score { get { Initialize(); return m_Score; } protected set { m_Score = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Region = QueryInt("Region");
			Score = QueryInt("Score");
			return base.Initialize();
		}
	}
}
