using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One level of a play task: the task, its level, its group (0 the daily tasks), the count it
	/// needs and, in the bonus columns, its reward.
	/// </summary>
	public class PlayTaskConfig : IConfig
	{
		protected int m_TaskId;
		protected int m_Level;
		protected int m_Group;
		protected int m_NeedValue;

		// 列名同属性名，为推测
		public int TaskId { get { Initialize(); return m_TaskId; } protected set { m_TaskId = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public int NeedValue { get { Initialize(); return m_NeedValue; } protected set { m_NeedValue = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			TaskId = QueryInt("TaskId");
			Level = QueryInt("Level");
			Group = QueryInt("Group");
			NeedValue = QueryInt("NeedValue");
			return base.Initialize();
		}
	}
}
