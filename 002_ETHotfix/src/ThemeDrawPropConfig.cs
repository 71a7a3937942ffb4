using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The prizes of the theme draws (spring outing, ice snow, ...), by pool in Id order: the
	/// item and amount won, its weight in the pool and whether a win is broadcast. The first
	/// prize of a pool is the one the draw guarantee gives.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ThemeDrawPropConfigCategory : ACategory<ThemeDrawPropConfig>
	{
		public static ThemeDrawPropConfigCategory Instance;

		protected Dictionary<int, List<ThemeDrawPropConfig>> m_Pools = new Dictionary<int, List<ThemeDrawPropConfig>>();
		protected Dictionary<int, List<int>> m_Weights = new Dictionary<int, List<int>>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Pools = new Dictionary<int, List<ThemeDrawPropConfig>>();
			m_Weights = new Dictionary<int, List<int>>();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				var config = dict[id];
				if (!m_Pools.TryGetValue(config.Pool, out var configs))
				{
					configs = new List<ThemeDrawPropConfig>();
					m_Pools.Add(config.Pool, configs);
					m_Weights.Add(config.Pool, new List<int>());
				}
				configs.Add(config);
				m_Weights[config.Pool].Add(config.Weight);
			}
		}

		/// <summary>
		/// The prizes of a pool in Id order (empty for a pool no row has).
		/// </summary>
		public List<ThemeDrawPropConfig> GetConfigs(int pool)
		{
			Initialize();
			return m_Pools.TryGetValue(pool, out var configs) ? configs : new List<ThemeDrawPropConfig>();
		}

		/// <summary>
		/// The weights of a pool's prizes, in the order of GetConfigs.
		/// </summary>
		public List<int> GetWeights(int pool)
		{
			Initialize();
			return m_Weights.TryGetValue(pool, out var weights) ? weights : new List<int>();
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ThemeDrawPropConfig : IConfig
	{
		protected int m_Pool;
		protected int m_Weight;
		protected int m_ItemId;
		protected int m_Num;
		protected bool m_IsBroadcast;

		// 奖池；权重；物品；数量；是否广播（列名为推测）
		public int Pool { get { Initialize(); return m_Pool; } protected set { m_Pool = value; } }
		public int Weight { get { Initialize(); return m_Weight; } protected set { m_Weight = value; } }
		public int ItemId { get { Initialize(); return m_ItemId; } protected set { m_ItemId = value; } }
		public int Num { get { Initialize(); return m_Num; } protected set { m_Num = value; } }
		public bool IsBroadcast { get { Initialize(); return m_IsBroadcast; } protected set { m_IsBroadcast = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Pool = QueryInt("Pool");
			Weight = QueryInt("Weight");
			ItemId = QueryInt("ItemId");
			Num = QueryInt("Num");
			IsBroadcast = QueryBoolean("IsBroadcast");
			return base.Initialize();
		}
	}
}
