using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 钻石大冒险任务: one level of a task type of the run (DiamondAdventure.GetTaskValue): the value it needs
	/// and its reward (the row's bonus), taken once a level.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class DiamondAdventureTaskConfigCategory : ACategory<DiamondAdventureTaskConfig>
	{
		public static DiamondAdventureTaskConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class DiamondAdventureTaskConfig : IConfig
	{
		protected int m_TaskType;
		protected int m_NeedValue;
		protected int m_Level;

		public int TaskType { get { Initialize(); return m_TaskType; } protected set { m_TaskType = value; } }
		public int NeedValue { get { Initialize(); return m_NeedValue; } protected set { m_NeedValue = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			TaskType = QueryInt("TaskType");
			NeedValue = QueryInt("NeedValue");
			Level = QueryInt("Level");
			return base.Initialize();
		}
	}
}
