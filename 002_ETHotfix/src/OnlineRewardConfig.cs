using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 在线奖励: each reward (its bonus) once the day's online time reaches Time (seconds, as
	/// CMD_ONLINEREWARD_GET compares it). Column name guessed from the callers.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class OnlineRewardConfigCategory : ACategory<OnlineRewardConfig>
	{
		public static OnlineRewardConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class OnlineRewardConfig : IConfig
	{
		protected int m_Time;

		public int Time { get { Initialize(); return m_Time; } protected set { m_Time = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Time = QueryInt("Time");
			return base.Initialize();
		}
	}
}
