/*
 * Keeps the team-preset limit rows and finds them by how many teams a preset has. The category
 * indexes each row by its TeamCount once the rows are loaded, and each row parses its columns
 * lazily, the first time any property is read. The two checks only compare counts the caller has
 * already gathered against the row's caps.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class TeamPresetConfigCategory : ACategory<TeamPresetConfig>
	{
		public static TeamPresetConfigCategory Instance;

		/// <summary>
		/// One row per team count; when two rows share a TeamCount, the one enumerated later
		/// overwrites the earlier.
		/// </summary>
		private readonly Dictionary<int, TeamPresetConfig> m_ByTeamCount = new Dictionary<int, TeamPresetConfig>();

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		protected override void OnInitialized()
		{
			// Cleared first so that a second run rebuilds the index instead of keeping rows from
			// an earlier load.
			m_ByTeamCount.Clear();
			foreach (TeamPresetConfig config in dict.Values)
			{
				// Reading TeamCount here runs the row's Initialize, so the column is parsed before
				// it becomes a key.
				m_ByTeamCount[config.TeamCount] = config;
			}
		}

		/// <summary>
		/// The limits of a preset of that many teams, or null.
		/// </summary>
		public TeamPresetConfig GetConfig(int teamCount)
		{
			return m_ByTeamCount.TryGetValue(teamCount, out TeamPresetConfig config) ? config : null;
		}
	}

	/// <summary>
	/// The limits on each team of a preset of TeamCount teams: heroes (HeroNum, or with none the
	/// guard and charger caps), reinforcements, and the skills the castle, collection and engram
	/// rows may hold.
	/// </summary>
	public class TeamPresetConfig : IConfig
	{
		protected int m_TeamCount;
		protected int m_HeroNum;
		protected int m_GuardNum;
		protected int m_ChargerNum;
		protected int m_ReinforcementNum;
		protected bool m_NoAssist;
		protected bool m_NoTurret;
		protected bool m_NoArmor;
		protected int m_CastleSkill;
		protected int m_CollectSkill;
		protected int m_EngramSkill;

		public int TeamCount { get { Initialize(); return m_TeamCount; } protected set { m_TeamCount = value; } }
		public int HeroNum { get { Initialize(); return m_HeroNum; } protected set { m_HeroNum = value; } }
		public int GuardNum { get { Initialize(); return m_GuardNum; } protected set { m_GuardNum = value; } }
		public int ChargerNum { get { Initialize(); return m_ChargerNum; } protected set { m_ChargerNum = value; } }
		public int ReinforcementNum { get { Initialize(); return m_ReinforcementNum; } protected set { m_ReinforcementNum = value; } }
		public bool NoAssist { get { Initialize(); return m_NoAssist; } protected set { m_NoAssist = value; } }
		public bool NoTurret { get { Initialize(); return m_NoTurret; } protected set { m_NoTurret = value; } }
		public bool NoArmor { get { Initialize(); return m_NoArmor; } protected set { m_NoArmor = value; } }
		public int CastleSkill { get { Initialize(); return m_CastleSkill; } protected set { m_CastleSkill = value; } }
		public int CollectSkill { get { Initialize(); return m_CollectSkill; } protected set { m_CollectSkill = value; } }
		public int EngramSkill { get { Initialize(); return m_EngramSkill; } protected set { m_EngramSkill = value; } }

		/// <summary>
		/// With a HeroNum the heroes are counted against it; without, the guards and chargers
		/// against their own caps.
		/// </summary>
		public bool IsHeroCountExceeded(int heroCount, int guardCount, int chargerCount)
		{
			// Caps are inclusive: with HeroNum 5, five heroes pass and six exceed; with HeroNum 0,
			// GuardNum 3 and ChargerNum 2, three guards and three chargers exceed on chargers
			// alone, and heroCount is ignored.
			return HeroNum > 0 ? heroCount > HeroNum : guardCount > GuardNum || chargerCount > ChargerNum;
		}

		public bool IsReinforcementCountExceeded(int count)
		{
			// A count equal to the cap passes; with ReinforcementNum 0, a single reinforcement
			// already exceeds.
			return count > ReinforcementNum;
		}

		public override bool Initialize()
		{
			// A row already parsed returns false and keeps its fields, which is what lets every
			// getter call Initialize on each read.
			if (this.m_Initialized)
			{
				return false;
			}
			// The protected setters write the fields without calling Initialize, so filling them
			// here does not recurse.
			this.TeamCount = this.QueryInt("TeamCount");
			this.HeroNum = this.QueryInt("HeroNum");
			this.GuardNum = this.QueryInt("GuardNum");
			this.ChargerNum = this.QueryInt("ChargerNum");
			this.ReinforcementNum = this.QueryInt("ReinforcementNum");
			this.NoAssist = this.QueryBoolean("NoAssist");
			this.NoTurret = this.QueryBoolean("NoTurret");
			this.NoArmor = this.QueryBoolean("NoArmor");
			this.CastleSkill = this.QueryInt("CastleSkill");
			this.CollectSkill = this.QueryInt("CollectSkill");
			this.EngramSkill = this.QueryInt("EngramSkill");
			return base.Initialize();
		}
	}
}
