using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The draw score each kind of draw adds to DrawInfo.AccuScore (1000 of it buy a score draw),
	/// one row per DrawType (Id the DrawType's number, guessed from the callers).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class DrawAccuConfigCategory : ACategory<DrawAccuConfig>
	{
		public static DrawAccuConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class DrawAccuConfig : IConfig
	{
		protected int m_Score;

		// 每抽获得的积分（列名为推测）
		public int Score { get { Initialize(); return m_Score; } protected set { m_Score = value; } }

		/// <summary>
		/// The score count draws of the type add; 0 for a type without a row.
		/// </summary>
		public static int GetDrawScore(DrawType type, int count)
		{
			DrawAccuConfig config = DrawAccuConfigCategory.Instance?.Get((int)type);
			return config == null ? 0 : config.Score * count;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Score = QueryInt("Score");
			return base.Initialize();
		}
	}
}
