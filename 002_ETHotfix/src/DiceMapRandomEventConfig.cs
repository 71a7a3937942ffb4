using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The dice map's random events (shop, no-cost roll, roll again, more roll...) and the levels of
	/// the upgradable event nodes (barracks, mine, garden site): what they take (Arg, SubArgs) and
	/// give.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class DiceMapRandomEventConfigCategory : ACategory<DiceMapRandomEventConfig>
	{
		public static DiceMapRandomEventConfigCategory Instance;

		protected Dictionary<(DiceMapNodeType, int), DiceMapRandomEventConfig> m_Levels;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Levels = new Dictionary<(DiceMapNodeType, int), DiceMapRandomEventConfig>();
			foreach (DiceMapRandomEventConfig config in dict.Values)
			{
				if (config.Level > 0)
					m_Levels[((DiceMapNodeType)config.Type, config.Level)] = config;
			}
		}

		/// <summary>
		/// The row of an event node type's level, or null past its last level.
		/// </summary>
		public DiceMapRandomEventConfig GetEventLevelConfig(DiceMapNodeType type, int level)
		{
			Initialize();
			return m_Levels.TryGetValue((type, level), out var config) ? config : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class DiceMapRandomEventConfig : IConfig
	{
		protected int m_Type;
		protected int m_Level;
		protected int m_Arg;
		protected int[] m_SubArgs;
		protected int m_Weight;

		// 列名 Type、Level 为推测：事件节点类型（DiceMapNodeType）与其等级（0为非升级事件）
		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		// 事件参数：商店价格、升级所需停留次数、增益次数
		public int Arg { get { Initialize(); return m_Arg; } protected set { m_Arg = value; } }
		// 子参数：商店消耗的道具、骰子倍数、奇偶与概率
		public int[] SubArgs { get { Initialize(); return m_SubArgs; } protected set { m_SubArgs = value; } }
		// 权重（列名推测）：地图格子在神秘骰子（DiceMapHelper）里被掷到的权重
		public int Weight { get { Initialize(); return m_Weight; } protected set { m_Weight = value; } }

		public DiceMapRandomEventConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			Level = QueryInt("Level");
			Arg = QueryInt("Arg");
			SubArgs = QueryIntArrayS("SubArgs");
			Weight = QueryInt("Weight");
			return base.Initialize();
		}
	}
}
