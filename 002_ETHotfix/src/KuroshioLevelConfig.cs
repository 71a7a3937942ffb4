using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 黑潮挑战 reward levels of each Kuroshio theme: the progress (ProgValue) a level needs and its
	/// rewards, mailed when the theme closes.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class KuroshioLevelConfigCategory : ACategory<KuroshioLevelConfig>
	{
		public static KuroshioLevelConfigCategory Instance;

		protected Dictionary<int, List<KuroshioLevelConfig>> m_Themes;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			m_Themes = new Dictionary<int, List<KuroshioLevelConfig>>();
			foreach (int id in keys)
			{
				KuroshioLevelConfig config = dict[id];
				if (!m_Themes.TryGetValue(config.ThemeId, out var list))
				{
					list = new List<KuroshioLevelConfig>();
					m_Themes.Add(config.ThemeId, list);
				}
				list.Add(config);
			}
		}

		/// <summary>
		/// The highest level of the theme the progress reaches (the last in Id order whose Value
		/// it passes), or null.
		/// </summary>
		public KuroshioLevelConfig GetConfig(int themeId, long progValue)
		{
			Initialize();
			KuroshioLevelConfig result = null;
			if (m_Themes.TryGetValue(themeId, out var list))
			{
				foreach (KuroshioLevelConfig config in list)
				{
					if (config.Value > progValue)
						break;
					result = config;
				}
			}
			return result;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class KuroshioLevelConfig : IConfig
	{
		protected int m_ThemeId;
		protected long m_Value;

		// 列名 ThemeId、Value 为推测：所属主题、所需进度
		public int ThemeId { get { Initialize(); return m_ThemeId; } protected set { m_ThemeId = value; } }
		public long Value { get { Initialize(); return m_Value; } protected set { m_Value = value; } }

		public KuroshioLevelConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ThemeId = QueryInt("ThemeId");
			Value = QueryLong("Value");
			return base.Initialize();
		}
	}
}
