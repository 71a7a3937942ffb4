using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The daily tasks (the row's Id): the task type whose progress counts, the progress it needs
	/// (Value) and the activity points it gives (Active).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class TaskDailyConfigCategory : ACategory<TaskDailyConfig>
	{
		public static TaskDailyConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class TaskDailyConfig : IConfig
	{
		protected int m_Type;
		protected int m_Value;
		protected int m_Active;

		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public int Value { get { Initialize(); return m_Value; } protected set { m_Value = value; } }
		public int Active { get { Initialize(); return m_Active; } protected set { m_Active = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			Value = QueryInt("Value");
			Active = QueryInt("Active");
			return base.Initialize();
		}
	}
}
