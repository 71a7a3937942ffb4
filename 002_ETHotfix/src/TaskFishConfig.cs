using System;
using System.Collections.Generic;
using ETHotfix;
using ETModel;

namespace Model.Static.Configs
{
	/// <summary>
	/// The fishing tasks: each Group is a chain of tasks, in table order; Tasks lists the groups.
	/// </summary>
	[Config(-1073741568)]
	public class TaskFishConfigCategory : IntGroupConfigCategory
	{
		public static TaskFishConfigCategory Instance;

		public override Type ConfigType => typeof (TaskFishConfig);

		public override string ConfigFile => "Fish/TaskFishConfig";

		public List<int> Tasks { get; } = new List<int>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			Tasks.Clear();
			Tasks.AddRange(m_Groups.Keys);
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// A fishing task: done when the role's progress of task Type (with TaskArg) reaches Cond.
	/// </summary>
	public partial class TaskFishConfig : IntGroupConfig
	{
		protected int m_Group;
		protected int m_Type;
		protected int m_TaskArg;
		protected int m_Cond;

		public override int Group { get { Initialize(); return m_Group; } protected set => m_Group = value; }
		public int Type { get { Initialize(); return m_Type; } }
		public int TaskArg { get { Initialize(); return m_TaskArg; } }
		public int Cond { get { Initialize(); return m_Cond; } }

		public override bool Initialize()
		{
			if (m_Initialized) return false;
			Group = QueryInt("Group");
			m_Type = QueryInt("Type");
			m_TaskArg = QueryInt("TaskArg");
			m_Cond = QueryInt("Cond");
			return base.Initialize();
		}
	}
}
