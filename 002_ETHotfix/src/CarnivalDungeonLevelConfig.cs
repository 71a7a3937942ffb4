using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The carnival dungeon levels of a theme by their Group key (degree*10+level for the boss,
	/// the battle level otherwise): the enemy level and the level's bonus.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CarnivalDungeonLevelConfigCategory : ACategory<CarnivalDungeonLevelConfig>
	{
		public static CarnivalDungeonLevelConfigCategory Instance;

		protected Dictionary<int, CarnivalDungeonLevelConfig> m_Groups = new Dictionary<int, CarnivalDungeonLevelConfig>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Groups = new Dictionary<int, CarnivalDungeonLevelConfig>();
			foreach (CarnivalDungeonLevelConfig config in dict.Values)
			{
				m_Groups[config.Group] = config;
			}
		}

		/// <summary>
		/// The row of the key, null for a key no row has.
		/// </summary>
		public CarnivalDungeonLevelConfig GetGroup(int group)
		{
			Initialize();
			return m_Groups.TryGetValue(group, out var config) ? config : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CarnivalDungeonLevelConfig : IConfig
	{
		protected int m_Group;
		protected int m_Level;

		// 关卡键；敌人等级（列名为推测）
		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }

		public CarnivalDungeonLevelConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			Level = QueryInt("Level");
			return base.Initialize();
		}
	}
}
