using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The lodes' levels: per lode and level, the battle level its challenge is fought on and the
	/// rewards of winning it.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LodeLevelConfigCategory : ACategory<LodeLevelConfig>
	{
		public static LodeLevelConfigCategory Instance;

		protected Dictionary<(int, int), LodeLevelConfig> m_Levels;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Levels = new Dictionary<(int, int), LodeLevelConfig>();
			foreach (LodeLevelConfig config in dict.Values)
			{
				m_Levels[(config.Lode, config.Level)] = config;
			}
		}

		/// <summary>
		/// The row of a lode's level, or null past its last level.
		/// </summary>
		public LodeLevelConfig GetConfig(int lode, int level)
		{
			Initialize();
			return m_Levels.TryGetValue((lode, level), out var config) ? config : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LodeLevelConfig : IConfig
	{
		protected int m_Lode;
		protected int m_Level;
		protected int m_Challenge;
		protected int m_ReceiveItem;
		protected int m_ReceiveNum;

		// 列名 Lode、Level、Challenge 为推测：矿脉、等级与挑战的战斗关卡
		public int Lode { get { Initialize(); return m_Lode; } protected set { m_Lode = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public int Challenge { get { Initialize(); return m_Challenge; } protected set { m_Challenge = value; } }
		// 该等级每次领取的产出（列名 ReceiveItem、ReceiveNum 为推测）
		public int ReceiveItem { get { Initialize(); return m_ReceiveItem; } protected set { m_ReceiveItem = value; } }
		public int ReceiveNum { get { Initialize(); return m_ReceiveNum; } protected set { m_ReceiveNum = value; } }

		public LodeLevelConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Lode = QueryInt("Lode");
			Level = QueryInt("Level");
			Challenge = QueryInt("Challenge");
			ReceiveItem = QueryInt("ReceiveItem");
			ReceiveNum = QueryInt("ReceiveNum");
			return base.Initialize();
		}
	}
}
