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
	/// A preset enemy team: its castle unit and level, and its heroes (Other's SlotInfos, one data
	/// per slot). The static members map a role's team number to its TeamType and back.
	/// </summary>
	public class TeamConfig : IConfig
	{
		protected int m_Castle;
		protected int m_Level;
		protected DData m_Other;

		public int Castle { get { Initialize(); return m_Castle; } protected set { m_Castle = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public DData Other { get { Initialize(); return m_Other; } protected set { m_Other = value; } }

		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			this.Castle = this.QueryInt("Castle");
			this.Level = this.QueryInt("Level");
			this.Other = this.QueryDataS("Other");
			return base.Initialize();
		}

		// A team's number is its TeamType's number: a guess, nothing in the code shows another mapping.
		public static TeamType GetTeamType(int teamNo)
		{
			return (TeamType)teamNo;
		}

		public static int GetTeam(TeamType teamType)
		{
			return (int)teamType;
		}

		// Only the main team takes reinforcements: a guess.
		public static bool EnableReinforcement(int teamNo)
		{
			return GetTeamType(teamNo) == TeamType.Main;
		}

		// No battle caps the castle's shape skills below their number: a guess.
		public static int GetMaxShapeSkillCount(TeamType teamType, BattleType battleType)
		{
			return int.MaxValue;
		}
	}
}
