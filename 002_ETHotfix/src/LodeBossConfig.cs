using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The mine bosses: per boss level, the boss met first (Type 0) and the one met in the hours
	/// after beating it (Type 1), each with its battle level and rewards.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LodeBossConfigCategory : ACategory<LodeBossConfig>
	{
		public static LodeBossConfigCategory Instance;

		protected Dictionary<(int, int), LodeBossConfig> m_Levels;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Levels = new Dictionary<(int, int), LodeBossConfig>();
			foreach (LodeBossConfig config in dict.Values)
			{
				m_Levels[(config.Level, config.Type)] = config;
			}
		}

		/// <summary>
		/// The boss of a level (type 0: the first, 1: the one after it), or null.
		/// </summary>
		public LodeBossConfig GetConfig(int level, int type = 0)
		{
			Initialize();
			return m_Levels.TryGetValue((level, type), out var config) ? config : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LodeBossConfig : IConfig
	{
		protected int m_Level;
		protected int m_Type;
		protected int m_LevelId;

		// 列名 Level、Type、LevelId 为推测
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		// 战斗关卡
		public int LevelId { get { Initialize(); return m_LevelId; } protected set { m_LevelId = value; } }

		public LodeBossConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Level = QueryInt("Level");
			Type = QueryInt("Type");
			LevelId = QueryInt("LevelId");
			return base.Initialize();
		}
	}
}
