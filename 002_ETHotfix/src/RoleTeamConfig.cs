/*
 * Loads the role team table and indexes its rows by team type, group and theme, and links each
 * team to the teams its Multi column lists. EndInit rebuilds the three indexes on each load,
 * walking ids in ascending order, so the team kept for a type is its lowest id and group and theme
 * lists stay in id order. Instance is set only once that is done. Each RoleTeamConfig reads its
 * columns lazily: every column-backed getter calls Initialize first, which returns at once when
 * m_Initialized is set.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class RoleTeamConfigCategory : ACategory<RoleTeamConfig>
	{
		public static RoleTeamConfigCategory Instance;

		/// <summary>
		/// Type index: only the first team of each type. Group and theme indexes: every team with
		/// that key.
		/// </summary>
		private readonly Dictionary<TeamType, RoleTeamConfig> m_TypeConfigs = new Dictionary<TeamType, RoleTeamConfig>();
		private readonly Dictionary<int, List<RoleTeamConfig>> m_GroupConfigs = new Dictionary<int, List<RoleTeamConfig>>();
		private readonly Dictionary<int, List<RoleTeamConfig>> m_ThemeConfigs = new Dictionary<int, List<RoleTeamConfig>>();

		public override void EndInit()
		{
			base.EndInit();
			// Clearing first means a reload rebuilds the indexes rather than appending to lists
			// left from the previous load.
			m_TypeConfigs.Clear();
			m_GroupConfigs.Clear();
			m_ThemeConfigs.Clear();
			int[] keys = GetKeys();
			// Sorting keeps the results from depending on GetKeys' order: with ids 7 and 3 of the
			// same type, 3 is visited first and becomes the one GetConfig(TeamType) returns.
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				RoleTeamConfig config = dict[id];
				// Later teams of an existing type stay out of this index and are reached only by
				// id, group or theme.
				if (!m_TypeConfigs.ContainsKey(config.TeamType))
				{
					m_TypeConfigs.Add(config.TeamType, config);
				}
				// Zero or a negative value means no group, so the team joins no group list; Theme
				// works the same way.
				if (config.Group > 0)
				{
					Add(m_GroupConfigs, config.Group, config);
				}
				if (config.Theme > 0)
				{
					Add(m_ThemeConfigs, config.Theme, config);
				}
			}
			// This runs over every row and looks the Multi ids up through Get, so it does not
			// depend on the indexes built above.
			foreach (RoleTeamConfig config in dict.Values)
			{
				// Each id in Multi is resolved through Get, and entries that come back null are
				// dropped: Multi {5, 99} with no row 99 gives MulitList [team 5], and IsMulti is
				// true.
				config.MulitList = System.Array.FindAll(System.Array.ConvertAll(config.Multi, Get), c => c != null);
			}
			// Instance is published only after the indexes and MulitList are filled.
			Instance = this;
		}

		/// <summary>
		/// Creates a key's list the first time that key is seen, then appends, so the list keeps
		/// visiting order.
		/// </summary>
		private static void Add(Dictionary<int, List<RoleTeamConfig>> configs, int key, RoleTeamConfig config)
		{
			if (!configs.TryGetValue(key, out var list))
			{
				configs[key] = list = new List<RoleTeamConfig>();
			}
			list.Add(config);
		}

		/// <summary>
		/// The team of the team number (Id).
		/// </summary>
		public RoleTeamConfig GetConfig(int teamNo)
		{
			return Get(teamNo);
		}

		/// <summary>
		/// The first team (lowest Id) of the team type.
		/// </summary>
		public RoleTeamConfig GetConfig(TeamType teamType)
		{
			// Null when no row has that type.
			return m_TypeConfigs.TryGetValue(teamType, out var config) ? config : null;
		}

		/// <summary>
		/// The teams of a group, in Id order, or null for none.
		/// </summary>
		public List<RoleTeamConfig> GetConfigs(int group)
		{
			// Hands out the indexed list itself, so a caller that changes it changes what later
			// calls see.
			return m_GroupConfigs.TryGetValue(group, out var list) ? list : null;
		}

		/// <summary>
		/// The teams of a theme, in Id order, or null for none; isNewList gives a copy.
		/// </summary>
		public List<RoleTeamConfig> GetConfigsByTheme(int theme, bool isNewList)
		{
			if (!m_ThemeConfigs.TryGetValue(theme, out var list))
			{
				return null;
			}
			// With isNewList false, the shared list is returned, as in GetConfigs.
			return isNewList ? new List<RoleTeamConfig>(list) : list;
		}
	}

	/// <summary>
	/// One team of a role (Id is the team number): its type, group or theme, and the limits a
	/// team preset of it keeps.
	/// </summary>
	public class RoleTeamConfig : IConfig
	{
		protected TeamType m_TeamType;
		protected int m_Group;
		protected int m_Theme;
		protected int[] m_Multi;
		protected bool m_IsLimitNum;
		protected int m_HeroNum;
		protected int m_GuardNum;
		protected int m_ChargerNum;
		protected bool m_NoAssist;
		protected bool m_NoTurret;
		protected bool m_NoArmor;
		protected int m_CastleSkill;
		protected bool m_IsLimitCastleSkill;
		protected int m_CollectSkill;
		protected bool m_IsLimitCollectSkill;
		protected int m_EngramSkill;
		protected bool m_SkillMutex;
		protected bool m_EngramMutex;

		public TeamType TeamType { get { Initialize(); return m_TeamType; } protected set { m_TeamType = value; } }
		// 编队组、所属主题
		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public int Theme { get { Initialize(); return m_Theme; } protected set { m_Theme = value; } }
		// 共用单位的队伍编号（列名为推测）
		public int[] Multi { get { Initialize(); return m_Multi; } protected set { m_Multi = value; } }
		/// <summary>
		/// Defaults to an empty array so IsMulti is false for any config that EndInit has not
		/// linked.
		/// </summary>
		public RoleTeamConfig[] MulitList { get; set; } = System.Array.Empty<RoleTeamConfig>();
		public bool IsMulti => MulitList.Length > 0;
		// 英雄、城墙、冲锋单位数量限制
		public bool IsLimitNum { get { Initialize(); return m_IsLimitNum; } protected set { m_IsLimitNum = value; } }
		public int HeroNum { get { Initialize(); return m_HeroNum; } protected set { m_HeroNum = value; } }
		public int GuardNum { get { Initialize(); return m_GuardNum; } protected set { m_GuardNum = value; } }
		public int ChargerNum { get { Initialize(); return m_ChargerNum; } protected set { m_ChargerNum = value; } }
		// 不可上援军、炮台、护甲
		public bool NoAssist { get { Initialize(); return m_NoAssist; } protected set { m_NoAssist = value; } }
		public bool NoTurret { get { Initialize(); return m_NoTurret; } protected set { m_NoTurret = value; } }
		public bool NoArmor { get { Initialize(); return m_NoArmor; } protected set { m_NoArmor = value; } }
		// 阵法、收藏、铭刻技能槽数量与限制
		public int CastleSkill { get { Initialize(); return m_CastleSkill; } protected set { m_CastleSkill = value; } }
		public bool IsLimitCastleSkill { get { Initialize(); return m_IsLimitCastleSkill; } protected set { m_IsLimitCastleSkill = value; } }
		public int CollectSkill { get { Initialize(); return m_CollectSkill; } protected set { m_CollectSkill = value; } }
		public bool IsLimitCollectSkill { get { Initialize(); return m_IsLimitCollectSkill; } protected set { m_IsLimitCollectSkill = value; } }
		public int EngramSkill { get { Initialize(); return m_EngramSkill; } protected set { m_EngramSkill = value; } }
		// 技能、铭刻在组内互斥
		public bool SkillMutex { get { Initialize(); return m_SkillMutex; } protected set { m_SkillMutex = value; } }
		public bool EngramMutex { get { Initialize(); return m_EngramMutex; } protected set { m_EngramMutex = value; } }

		/// <summary>
		/// Assigns each column once through the protected setters, which write the fields directly;
		/// reading through the getters here would call Initialize again.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			TeamType = QueryEnum<TeamType>("TeamType");
			Group = QueryInt("Group");
			Theme = QueryInt("Theme");
			Multi = QueryIntArrayS("Multi");
			IsLimitNum = QueryBoolean("IsLimitNum");
			HeroNum = QueryInt("HeroNum");
			GuardNum = QueryInt("GuardNum");
			ChargerNum = QueryInt("ChargerNum");
			NoAssist = QueryBoolean("NoAssist");
			NoTurret = QueryBoolean("NoTurret");
			NoArmor = QueryBoolean("NoArmor");
			CastleSkill = QueryInt("CastleSkill");
			IsLimitCastleSkill = QueryBoolean("IsLimitCastleSkill");
			CollectSkill = QueryInt("CollectSkill");
			IsLimitCollectSkill = QueryBoolean("IsLimitCollectSkill");
			EngramSkill = QueryInt("EngramSkill");
			SkillMutex = QueryBoolean("SkillMutex");
			EngramMutex = QueryBoolean("EngramMutex");
			return base.Initialize();
		}
	}
}
