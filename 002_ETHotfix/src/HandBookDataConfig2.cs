using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 玩法手册: one chapter of the gameplay handbook: its tasks (the HandBookTaskConfig2 rows of its Group) and
	/// the reward of finishing them all (the row's bonus).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class HandBookDataConfig2Category : ACategory<HandBookDataConfig2>
	{
		public static HandBookDataConfig2Category Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class HandBookDataConfig2 : IConfig
	{
		protected int m_Group;

		// 任务组（HandBookTaskConfig2 的 Group，列名为推测）
		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }

		public List<HandBookTaskConfig2> GetTaskConfigs()
		{
			return HandBookTaskConfig2Category.Instance.GetConfigs(Group) ?? new List<HandBookTaskConfig2>();
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			return base.Initialize();
		}
	}
}
