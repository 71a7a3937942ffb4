using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class ExerciseRewardConfigCategory : ACategory<ExerciseRewardConfig>
	{
		public static ExerciseRewardConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// One exercise reward: Type names which exercise levels it counts (an UnlockType).
	/// </summary>
	public class ExerciseRewardConfig : IConfig
	{
		/// <summary>
		/// The exercise levels a reward counts. The numbers are guessed.
		/// </summary>
		public enum UnlockType
		{
			All = 0,
			PveAll = 1,
			PveAdvance = 2,
			PvpAll = 3,
			PvpAdvance = 4,
		}

		protected int m_Type;

		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			return base.Initialize();
		}
	}
}
