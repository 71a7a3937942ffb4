using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The legion red packet tasks (the row's Id): daily ones (IsDaily) are paid from the times a
	/// member holds; the others once the task progress of Record (with Args) reaches Times.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionRedPacketTaskConfigCategory : ACategory<LegionRedPacketTaskConfig>
	{
		public static LegionRedPacketTaskConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LegionRedPacketTaskConfig : IConfig
	{
		protected bool m_IsDaily;
		protected int m_Record;
		protected int m_Args;
		protected int m_Times;

		public bool IsDaily { get { Initialize(); return m_IsDaily; } protected set { m_IsDaily = value; } }
		public int Record { get { Initialize(); return m_Record; } protected set { m_Record = value; } }
		public int Args { get { Initialize(); return m_Args; } protected set { m_Args = value; } }
		public int Times { get { Initialize(); return m_Times; } protected set { m_Times = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			IsDaily = QueryBoolean("IsDaily");
			Record = QueryInt("Record");
			Args = QueryInt("Args");
			Times = QueryInt("Times");
			return base.Initialize();
		}
	}
}
