using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The heroes the new-hero theme lends for each of its chapters: per theme (Group, the theme's
	/// ID) and chapter number (No) the special units (Units) of that chapter. Column names guessed.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ThemeHeroPrepareConfigCategory : ACategory<ThemeHeroPrepareConfig>
	{
		public static ThemeHeroPrepareConfigCategory Instance;

		protected Dictionary<int, Dictionary<int, ThemeHeroPrepareConfig>> m_Groups = new Dictionary<int, Dictionary<int, ThemeHeroPrepareConfig>>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Groups = new Dictionary<int, Dictionary<int, ThemeHeroPrepareConfig>>();
			foreach (ThemeHeroPrepareConfig config in dict.Values)
			{
				if (!m_Groups.TryGetValue(config.Group, out var configs))
				{
					configs = new Dictionary<int, ThemeHeroPrepareConfig>();
					m_Groups.Add(config.Group, configs);
				}
				configs[config.No] = config;
			}
		}

		/// <summary>
		/// Whether the theme lends heroes.
		/// </summary>
		public bool CheckGroups(Theme theme)
		{
			Initialize();
			return theme != null && m_Groups.ContainsKey(theme.ID);
		}

		/// <summary>
		/// The theme's chapters by number, null for a theme without rows.
		/// </summary>
		public Dictionary<int, ThemeHeroPrepareConfig> GetGroups(Theme theme)
		{
			Initialize();
			return m_Groups.TryGetValue(theme.ID, out var configs) ? configs : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ThemeHeroPrepareConfig : IConfig
	{
		protected int m_Group;
		protected int m_No;
		protected int[] m_Units;
		protected int m_Quality;
		protected int m_Level;

		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
		public int[] Units { get { Initialize(); return m_Units; } protected set { m_Units = value; } }
		// 借出英雄的品质与等级（列名为推测）
		public int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			No = QueryInt("No");
			Units = QueryIntArrayS("Units");
			Quality = QueryInt("Quality");
			Level = QueryInt("Level");
			return base.Initialize();
		}
	}
}
