using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The collection level-up costs by collection quality (Group): each row covers the levels
	/// MinLevel up to below MaxLevel, reached at its Star, and costs CostGold gold and CostNum of
	/// CostItem, each growing by GoldAdd/NumAdd per level above MinLevel. Column names guessed.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CollectionLevelConfigCategory : ACategory<CollectionLevelConfig>
	{
		public static CollectionLevelConfigCategory Instance;

		protected Dictionary<int, CollectionLevelGroupConfig> m_Groups = new Dictionary<int, CollectionLevelGroupConfig>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Groups = new Dictionary<int, CollectionLevelGroupConfig>();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				var config = dict[id];
				if (!m_Groups.TryGetValue(config.Group, out var group))
				{
					group = new CollectionLevelGroupConfig();
					m_Groups.Add(config.Group, group);
				}
				group.Configs.Add(config);
			}
		}

		/// <summary>
		/// The rows of a quality, null for a quality no row has.
		/// </summary>
		public CollectionLevelGroupConfig GetGroupConfig(int quality)
		{
			Initialize();
			return m_Groups.TryGetValue(quality, out var group) ? group : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// The level rows of one collection quality, in Id order.
	/// </summary>
	public class CollectionLevelGroupConfig
	{
		public List<CollectionLevelConfig> Configs { get; } = new List<CollectionLevelConfig>();

		/// <summary>
		/// The highest level of the quality (the largest MaxLevel).
		/// </summary>
		public int MaxLevel
		{
			get
			{
				int max = 0;
				foreach (var config in Configs)
				{
					if (config.MaxLevel > max)
						max = config.MaxLevel;
				}
				return max;
			}
		}

		/// <summary>
		/// The row of the star, null when none has it.
		/// </summary>
		public CollectionLevelConfig GetConfigByStar(int star)
		{
			foreach (var config in Configs)
			{
				if (config.Star == star)
					return config;
			}
			return null;
		}

		/// <summary>
		/// The row whose levels hold the level, null past them all.
		/// </summary>
		public CollectionLevelConfig GetConfigByLevel(int level)
		{
			foreach (var config in Configs)
			{
				if (config.MinLevel <= level && level < config.MaxLevel)
					return config;
			}
			return null;
		}
	}

	public class CollectionLevelConfig : IConfig
	{
		protected int m_Group;
		protected int m_Star;
		protected int m_MinLevel;
		protected int m_MaxLevel;
		protected int m_CostGold;
		protected int m_GoldAdd;
		protected int m_CostItem;
		protected int m_CostNum;
		protected int m_NumAdd;

		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public int Star { get { Initialize(); return m_Star; } protected set { m_Star = value; } }
		public int MinLevel { get { Initialize(); return m_MinLevel; } protected set { m_MinLevel = value; } }
		public int MaxLevel { get { Initialize(); return m_MaxLevel; } protected set { m_MaxLevel = value; } }
		public int CostGold { get { Initialize(); return m_CostGold; } protected set { m_CostGold = value; } }
		public int GoldAdd { get { Initialize(); return m_GoldAdd; } protected set { m_GoldAdd = value; } }
		public int CostItem { get { Initialize(); return m_CostItem; } protected set { m_CostItem = value; } }
		public int CostNum { get { Initialize(); return m_CostNum; } protected set { m_CostNum = value; } }
		public int NumAdd { get { Initialize(); return m_NumAdd; } protected set { m_NumAdd = value; } }

		/// <summary>
		/// The gold the level's next level-up costs.
		/// </summary>
		public int GetCostGold(int level)
		{
			return CostGold + GoldAdd * (level - MinLevel);
		}

		/// <summary>
		/// The item and amount the level's next level-up costs.
		/// </summary>
		public (int, int) GetCostItem(int level)
		{
			return (CostItem, CostNum + NumAdd * (level - MinLevel));
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			Star = QueryInt("Star");
			MinLevel = QueryInt("MinLevel");
			MaxLevel = QueryInt("MaxLevel");
			CostGold = QueryInt("CostGold");
			GoldAdd = QueryInt("GoldAdd");
			CostItem = QueryInt("CostItem");
			CostNum = QueryInt("CostNum");
			NumAdd = QueryInt("NumAdd");
			return base.Initialize();
		}
	}
}
