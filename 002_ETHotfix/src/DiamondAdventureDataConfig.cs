using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class DiamondAdventureDataConfigCategory : ACategory<DiamondAdventureDataConfig>
	{
		public static DiamondAdventureDataConfigCategory Instance;

		private readonly Dictionary<int, List<DiamondAdventureDataConfig>> m_Levels = new Dictionary<int, List<DiamondAdventureDataConfig>>();

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Levels.Clear();
			foreach (DiamondAdventureDataConfig config in dict.Values)
			{
				if (!m_Levels.TryGetValue(config.Level, out List<DiamondAdventureDataConfig> nodes))
				{
					nodes = new List<DiamondAdventureDataConfig>();
					m_Levels.Add(config.Level, nodes);
				}
				nodes.Add(config);
			}
			foreach (List<DiamondAdventureDataConfig> nodes in m_Levels.Values)
				nodes.Sort((a, b) => a.Index.CompareTo(b.Index));
		}

		/// <summary>
		/// The nodes of one level by Index, or null.
		/// </summary>
		public List<DiamondAdventureDataConfig> GetConfigs(int level)
		{
			m_Levels.TryGetValue(level, out List<DiamondAdventureDataConfig> nodes);
			return nodes;
		}

		/// <summary>
		/// The node of a level at an Index, or null.
		/// </summary>
		public DiamondAdventureDataConfig GetConfig(int level, int node)
		{
			List<DiamondAdventureDataConfig> nodes = GetConfigs(level);
			return nodes?.Find(c => c.Index == node);
		}
	}

	/// <summary>
	/// One node of a diamond adventure level: its event, battle and enemy level, and whether it
	/// ends the level. The rewards are the row's bonus columns.
	/// </summary>
	public class DiamondAdventureDataConfig : IConfig
	{
		protected int m_Level;
		protected int m_Index;
		protected int m_EventType;
		protected int m_BattleId;
		protected int m_EnmyLevel;
		protected bool m_IsLast;

		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		// 节点序号
		public int Index { get { Initialize(); return m_Index; } protected set { m_Index = value; } }
		public int EventType { get { Initialize(); return m_EventType; } protected set { m_EventType = value; } }
		public int BattleId { get { Initialize(); return m_BattleId; } protected set { m_BattleId = value; } }
		// 实际打怪等级
		public int EnmyLevel { get { Initialize(); return m_EnmyLevel; } protected set { m_EnmyLevel = value; } }
		public bool IsLast { get { Initialize(); return m_IsLast; } protected set { m_IsLast = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Level = QueryInt("Level");
			Index = QueryInt("Index");
			EventType = QueryInt("EventType");
			BattleId = QueryInt("BattleId");
			EnmyLevel = QueryInt("EnmyLevel");
			IsLast = QueryBoolean("IsLast");
			return base.Initialize();
		}
	}
}
