using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class TeamConfigCategory : ACategory<TeamConfig>
	{
		public static TeamConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// One preset team of a level (its castle, level and slots in Other), and the rules of a
	/// role's team by its number, read from RoleTeamConfig.
	/// </summary>
	public class TeamConfig : IConfig
	{
		protected int m_Castle;
		protected int m_Level;
		protected DData m_Other;

		public int Castle { get { Initialize(); return m_Castle; } protected set { m_Castle = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		// 其他参数（SlotInfos：各槽位的单位）
		public DData Other { get { Initialize(); return m_Other; } protected set { m_Other = value; } }

		/// <summary>
		/// The team type of a role's team number; a number without a RoleTeamConfig row is taken
		/// as the type itself (a guess).
		/// </summary>
		public static TeamType GetTeamType(int teamNo)
		{
			RoleTeamConfig config = RoleTeamConfigCategory.Instance?.GetConfig(teamNo);
			return config != null ? config.TeamType : (TeamType)teamNo;
		}

		/// <summary>
		/// The team number of a team type: its first RoleTeamConfig row, else the type's own number
		/// (a guess, as in GetTeamType).
		/// </summary>
		public static int GetTeam(TeamType teamType)
		{
			return RoleTeamConfigCategory.Instance?.GetConfig(teamType)?.Id ?? (int)teamType;
		}

		/// <summary>
		/// Whether the team's last guard may leave it; no file shows a team that allows it (a guess: none).
		/// </summary>
		public static bool CanAllGuardDown(int teamNo)
		{
			return false;
		}

		// No battle caps the castle's shape skills below their number: a guess.
		public static int GetMaxShapeSkillCount(TeamType teamType, BattleType battleType)
		{
			return int.MaxValue;
		}

		/// <summary>
		/// Whether the skills of the teams of this type exclude each other.
		/// </summary>
		public static bool IsMultiSkillMutex(TeamType teamType)
		{
			return RoleTeamConfigCategory.Instance?.GetConfig(teamType)?.SkillMutex ?? false;
		}

		/// <summary>
		/// Whether the team may take reinforcements (its RoleTeamConfig is not NoAssist).
		/// </summary>
		public static bool EnableReinforcement(int teamNo)
		{
			return !(RoleTeamConfigCategory.Instance?.GetConfig(teamNo)?.NoAssist ?? false);
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Castle = QueryInt("Castle");
			Level = QueryInt("Level");
			Other = QueryDataS("Other");
			return base.Initialize();
		}
	}
}
