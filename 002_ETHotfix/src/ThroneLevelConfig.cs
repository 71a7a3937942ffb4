using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The throne levels by quality: what raising a throne of Quality from Level costs (CostGold, and
	/// CostStone of item 1085).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ThroneLevelConfigCategory : ACategory<ThroneLevelConfig>
	{
		public static ThroneLevelConfigCategory Instance;

		protected Dictionary<(int, int), ThroneLevelConfig> m_Levels;

		/// <summary>
		/// The row of a throne quality at a level, or null.
		/// </summary>
		public ThroneLevelConfig GetConfig(int quality, int level)
		{
			return m_Levels.TryGetValue((quality, level), out var config) ? config : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			m_Levels = new Dictionary<(int, int), ThroneLevelConfig>();
			foreach (var config in dict.Values)
			{
				m_Levels[(config.Quality, config.Level)] = config;
			}
			Instance = this;
		}
	}

	public class ThroneLevelConfig : IConfig
	{
		protected int m_Quality;
		protected int m_Level;
		protected int m_CostGold;
		protected int m_CostStone;

		public int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public int CostGold { get { Initialize(); return m_CostGold; } protected set { m_CostGold = value; } }
		public int CostStone { get { Initialize(); return m_CostStone; } protected set { m_CostStone = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Quality = QueryInt("Quality");
			Level = QueryInt("Level");
			CostGold = QueryInt("CostGold");
			CostStone = QueryInt("CostStone");
			return base.Initialize();
		}
	}
}
