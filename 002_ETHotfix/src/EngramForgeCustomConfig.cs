/*
 * Groups the engram talent tree's nodes by layer (Arrange) and keeps the slot nodes in a list.
 * OnInitialized rebuilds both from the loaded rows, and GetArrange, GetNodes and GetSlotNode only
 * read these caches, answering 0 or null until it has run. Each node loads its row's columns in
 * Initialize, which every property getter calls first, so the first read loads all columns once.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class EngramForgeCustomConfigCategory : ACategory<EngramForgeCustomConfig>
	{
		public static EngramForgeCustomConfigCategory Instance;

		/// <summary>
		/// Layer number to its nodes, each list in ascending Id order because the rows are sorted
		/// before grouping.
		/// </summary>
		private readonly Dictionary<int, List<EngramForgeCustomConfig>> m_Arranges = new Dictionary<int, List<EngramForgeCustomConfig>>();
		/// <summary>
		/// Slot nodes in ascending Id order; index i holds slot i + 1.
		/// </summary>
		private readonly List<EngramForgeCustomConfig> m_Slots = new List<EngramForgeCustomConfig>();
		/// <summary>
		/// Highest Arrange seen; it starts at 0, so layers numbered 0 or below never raise it.
		/// </summary>
		private int m_MaxArrange;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			// Clearing first lets a repeated initialization rebuild the caches instead of
			// appending duplicates.
			m_Arranges.Clear();
			m_Slots.Clear();
			m_MaxArrange = 0;
			// Dictionary enumeration order is not guaranteed, so the values are copied and sorted
			// by Id to keep layer and slot order stable.
			var configs = new List<EngramForgeCustomConfig>(dict.Values);
			configs.Sort((a, b) => a.Id.CompareTo(b.Id));
			foreach (EngramForgeCustomConfig config in configs)
			{
				// The first node of a layer creates its list; later nodes of that layer append to
				// it.
				if (!m_Arranges.TryGetValue(config.Arrange, out List<EngramForgeCustomConfig> nodes))
				{
					nodes = new List<EngramForgeCustomConfig>();
					m_Arranges.Add(config.Arrange, nodes);
				}
				nodes.Add(config);
				if (config.Arrange > m_MaxArrange)
					m_MaxArrange = config.Arrange;
				// 槽位按槽位节点的 Id 顺序编号，从 1 开始（推测）
				if (config.isSlot)
					m_Slots.Add(config);
			}
		}

		/// <summary>
		/// The outermost layer.
		/// </summary>
		public int GetArrange()
		{
			return m_MaxArrange;
		}

		/// <summary>
		/// The nodes of one layer in Id order, or null.
		/// </summary>
		public List<EngramForgeCustomConfig> GetNodes(int arrange)
		{
			// TryGetValue leaves nodes null for an unknown layer; a found list is the cache
			// itself, so a caller changing it changes what later calls see.
			m_Arranges.TryGetValue(arrange, out List<EngramForgeCustomConfig> nodes);
			return nodes;
		}

		/// <summary>
		/// The node that opens an equip slot (1-based), or null.
		/// </summary>
		public EngramForgeCustomConfig GetSlotNode(int slot)
		{
			// With slot nodes of Ids 3, 7 and 12, slot 2 gives Id 7, while slot 0 or 4 gives null.
			if (slot <= 0 || slot > m_Slots.Count)
				return null;
			return m_Slots[slot - 1];
		}
	}

	/// <summary>
	/// One node of the engram talent tree: its layer, prerequisites, cost per level and the
	/// attribute values of levels 1 to 5.
	/// </summary>
	public class EngramForgeCustomConfig : IConfig
	{
		protected int m_Arrange;
		protected bool m_isFree;
		protected bool m_isSlot;
		protected int[] m_Points;
		protected int m_NeedNum;
		protected int m_UnlcokType;
		protected int m_UnlockValue;
		protected string[] m_Attr;
		protected Fix64[] m_Value1;
		protected Fix64[] m_Value2;
		protected Fix64[] m_Value3;
		protected Fix64[] m_Value4;
		protected Fix64[] m_Value5;

		// 层（列名为推测）
		public int Arrange { get { Initialize(); return m_Arrange; } protected set { m_Arrange = value; } }
		public bool isFree { get { Initialize(); return m_isFree; } protected set { m_isFree = value; } }
		public bool isSlot { get { Initialize(); return m_isSlot; } protected set { m_isSlot = value; } }
		// 前置点位
		public int[] Points { get { Initialize(); return m_Points; } protected set { m_Points = value; } }
		public int NeedNum { get { Initialize(); return m_NeedNum; } protected set { m_NeedNum = value; } }
		public int UnlcokType { get { Initialize(); return m_UnlcokType; } protected set { m_UnlcokType = value; } }
		public int UnlockValue { get { Initialize(); return m_UnlockValue; } protected set { m_UnlockValue = value; } }
		// 属性名与各级数值（列名为推测）
		public string[] Attr { get { Initialize(); return m_Attr; } protected set { m_Attr = value; } }
		public Fix64[] Value1 { get { Initialize(); return m_Value1; } protected set { m_Value1 = value; } }
		public Fix64[] Value2 { get { Initialize(); return m_Value2; } protected set { m_Value2 = value; } }
		public Fix64[] Value3 { get { Initialize(); return m_Value3; } protected set { m_Value3 = value; } }
		public Fix64[] Value4 { get { Initialize(); return m_Value4; } protected set { m_Value4 = value; } }
		public Fix64[] Value5 { get { Initialize(); return m_Value5; } protected set { m_Value5 = value; } }

		public override bool Initialize()
		{
			// The setters write the fields without calling Initialize, so these assignments don't
			// recurse; once loaded, later calls return false without rereading.
			if (m_Initialized)
				return false;
			Arrange = QueryInt("Arrange");
			isFree = QueryBoolean("isFree");
			isSlot = QueryBoolean("isSlot");
			Points = QueryIntArrayS("points");
			NeedNum = QueryInt("NeedNum");
			UnlcokType = QueryInt("UnlcokType");
			UnlockValue = QueryInt("UnlockValue");
			Attr = QueryStringArrayS("Attr");
			Value1 = QueryFix64ArrayS("Value1");
			Value2 = QueryFix64ArrayS("Value2");
			Value3 = QueryFix64ArrayS("Value3");
			Value4 = QueryFix64ArrayS("Value4");
			Value5 = QueryFix64ArrayS("Value5");
			return base.Initialize();
		}
	}
}
