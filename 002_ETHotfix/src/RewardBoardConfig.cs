using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 悬赏任务: the bounty tasks a board draws from (RewardBoardEns.ConfigID is the row's Id).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class RewardBoardConfigCategory : ACategory<RewardBoardConfig>
	{
		public static RewardBoardConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class RewardBoardConfig : IConfig
	{
		protected Quality m_Quality;
		protected int m_Time;

		/// <summary>
		/// The task's grade; the speed-up cost is read by it (CommonConfig.RewardBoardSpeedCost).
		/// </summary>
		public Quality Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		/// <summary>
		/// How long the task runs once accepted (seconds; the column's name is guessed).
		/// </summary>
		public int Time { get { Initialize(); return m_Time; } protected set { m_Time = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Quality = (Quality)QueryInt("Quality");
			Time = QueryInt("Time");
			return base.Initialize();
		}
	}
}
