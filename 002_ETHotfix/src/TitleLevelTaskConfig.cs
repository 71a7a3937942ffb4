using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The title (头衔) tasks: each Group holds the tasks of one title level, each done when the
	/// role's progress of TaskType (with Args) reaches Cond, with its rewards.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class TitleLevelTaskConfigCategory : IntGroupConfigCategory
	{
		public static TitleLevelTaskConfigCategory Instance;

		public override System.Type ConfigType => typeof(TitleLevelTaskConfig);

		/// <summary>
		/// Whether the player may take the next title: every task of the group of its title level
		/// (Group = the level, guessed) has had its reward. False when the level has no tasks.
		/// </summary>
		public static bool HasPromotion(Player player)
		{
			var group = Instance.GetGroup(player.Figure.TitleLevel);
			if (group == null || group.Count == 0)
				return false;
			foreach (IntGroupConfig config in group.Configs)
			{
				if (!player.Profile.CheckTitleTaskBonused(config.Id))
					return false;
			}
			return true;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class TitleLevelTaskConfig : IntGroupConfig
	{
		protected int m_Group;
		protected int m_TaskType;
		protected int m_Args;
		protected int m_Cond;

		public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public int TaskType { get { Initialize(); return m_TaskType; } protected set { m_TaskType = value; } }
		public int Args { get { Initialize(); return m_Args; } protected set { m_Args = value; } }
		public int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }

		public TitleLevelTaskConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			TaskType = QueryInt("TaskType");
			Args = QueryInt("Args");
			Cond = QueryInt("Cond");
			return base.Initialize();
		}
	}
}
