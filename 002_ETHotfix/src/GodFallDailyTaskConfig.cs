using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The god fall daily tasks: a task (the row's Id) of TaskType 0 counts battles and 1 counts wins
	/// against NeedValue; its rewards are the bonus columns.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class GodFallDailyTaskConfigCategory : ACategory<GodFallDailyTaskConfig>
	{
		public static GodFallDailyTaskConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class GodFallDailyTaskConfig : IConfig
	{
		protected int m_TaskType;
		protected int m_NeedValue;

		// 0：战斗次数；1：胜利次数
		public int TaskType { get { Initialize(); return m_TaskType; } protected set { m_TaskType = value; } }
		public int NeedValue { get { Initialize(); return m_NeedValue; } protected set { m_NeedValue = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			TaskType = QueryInt("TaskType");
			NeedValue = QueryInt("NeedValue");
			return base.Initialize();
		}
	}
}
