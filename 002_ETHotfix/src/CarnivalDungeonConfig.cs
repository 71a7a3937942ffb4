using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The carnival dungeon boss steps of a theme: per degree (Group) its steps in Id order, each
	/// with the damage that reaches it (the boss's hp at that step) and its bonus.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CarnivalDungeonConfigCategory : ThemeConfigCategory
	{
		public static CarnivalDungeonConfigCategory Instance;

		protected Dictionary<int, CarnivalDungeonGroupConfig> m_Groups = new Dictionary<int, CarnivalDungeonGroupConfig>();

		public override System.Type ConfigType => typeof(CarnivalDungeonConfig);

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Groups = new Dictionary<int, CarnivalDungeonGroupConfig>();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				var config = (CarnivalDungeonConfig)dict[id];
				if (!m_Groups.TryGetValue(config.Group, out var group))
				{
					group = new CarnivalDungeonGroupConfig();
					m_Groups.Add(config.Group, group);
				}
				group.Configs.Add(config);
			}
		}

		/// <summary>
		/// The steps of a degree, null for a degree no row has.
		/// </summary>
		public CarnivalDungeonGroupConfig GetGroup(int group)
		{
			Initialize();
			return m_Groups.TryGetValue(group, out var result) ? result : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// The steps of one degree, in Id order (Step 1 is Configs[0]).
	/// </summary>
	public class CarnivalDungeonGroupConfig
	{
		public List<CarnivalDungeonConfig> Configs { get; } = new List<CarnivalDungeonConfig>();
	}

	public class CarnivalDungeonConfig : ThemeConfig
	{
		protected int m_Group;
		protected long m_Damage;

		// 难度；该阶段所需伤害（列名为推测）
		public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public long Damage { get { Initialize(); return m_Damage; } protected set { m_Damage = value; } }

		public CarnivalDungeonConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			Damage = QueryLong("Damage");
			return base.Initialize();
		}
	}
}
