using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The table of one gift pack type (named by GiftPacksConfig.Config): its stages, each with its
	/// condition, and per stage one row for each gift pack level of the players.
	/// </summary>
	public class GiftPackConfigCategory : ACategory<GiftPackConfig>
	{
		// 档位 -> 该档位的首行（条件取自此行），按档位升序
		protected SortedDictionary<int, GiftPackConfig> m_Stages;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Stages = new SortedDictionary<int, GiftPackConfig>();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				GiftPackConfig config = dict[id];
				if (!m_Stages.ContainsKey(config.Stage))
					m_Stages[config.Stage] = config;
			}
		}

		/// <summary>
		/// The stage whose condition is the progress, 0 for none.
		/// </summary>
		public int GetStage(int progress)
		{
			Initialize();
			foreach (var pair in m_Stages)
			{
				if (pair.Value.Cond == progress)
					return pair.Key;
			}
			return 0;
		}

		/// <summary>
		/// The last stage whose condition is the progress and whose args the second progress meets
		/// by the comparer (1 equal, 2 above, 3 at least; two args: within them), 0 for none.
		/// </summary>
		public int GetStage(int progress, int progress2, int comparer2)
		{
			Initialize();
			int stage = 0;
			foreach (var pair in m_Stages)
			{
				if (pair.Value.Cond != progress)
					continue;
				int[] args = pair.Value.CondArgs;
				bool ok = true;
				if (args != null && args.Length == 1)
				{
					switch (comparer2)
					{
						case 1: ok = progress2 == args[0]; break;
						case 2: ok = progress2 > args[0]; break;
						case 3: ok = progress2 >= args[0]; break;
					}
				}
				else if (args != null && args.Length == 2)
				{
					ok = progress2 >= args[0] && progress2 <= args[1];
				}
				if (ok)
					stage = pair.Key;
			}
			return stage;
		}

		/// <summary>
		/// The highest condition at most the value; below every condition, the lowest one.
		/// </summary>
		public int Floor(int value)
		{
			Initialize();
			int floor = int.MinValue, min = int.MaxValue;
			foreach (GiftPackConfig config in m_Stages.Values)
			{
				if (config.Cond <= value && config.Cond > floor)
					floor = config.Cond;
				if (config.Cond < min)
					min = config.Cond;
			}
			return floor != int.MinValue ? floor : (min != int.MaxValue ? min : 0);
		}

		/// <summary>
		/// The lowest condition at least the progress; above every condition, the highest one.
		/// </summary>
		public int Ceiling(int progress)
		{
			Initialize();
			int ceiling = int.MaxValue, max = int.MinValue;
			foreach (GiftPackConfig config in m_Stages.Values)
			{
				if (config.Cond >= progress && config.Cond < ceiling)
					ceiling = config.Cond;
				if (config.Cond > max)
					max = config.Cond;
			}
			return ceiling != int.MaxValue ? ceiling : (max != int.MinValue ? max : 0);
		}

		public int GetCond(int stage)
		{
			Initialize();
			return m_Stages.TryGetValue(stage, out GiftPackConfig config) ? config.Cond : 0;
		}

		public int[] GetCondArgs(int stage)
		{
			Initialize();
			return m_Stages.TryGetValue(stage, out GiftPackConfig config) ? config.CondArgs : null;
		}

		/// <summary>
		/// The row of the stage for the gift pack level (GiftPacksLevelConfig id), null for none.
		/// </summary>
		public GiftPackConfig GetConfig(int stage, int level)
		{
			foreach (GiftPackConfig config in dict.Values)
			{
				if (config.Stage == stage && config.Level == level)
					return config;
			}
			return null;
		}
	}

	/// <summary>
	/// One gift pack offer: its stage and condition, the gift pack level it is for, its gift id and
	/// store product, its custom slots (the pool type of each) and its bonuses.
	/// </summary>
	public class GiftPackConfig : IConfig
	{
		protected int m_Stage;
		protected int m_Level;
		protected int m_Cond;
		protected int[] m_CondArgs;
		protected int m_GiftId;
		protected string m_Product;
		protected int[] m_Custom;

		// 档位、礼包等级（GiftPacksLevelConfig 的 Id）、条件与附加条件（列名为推测）
		public int Stage { get { Initialize(); return m_Stage; } protected set { m_Stage = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
		public int[] CondArgs { get { Initialize(); return m_CondArgs; } protected set { m_CondArgs = value; } }
		public int GiftId { get { Initialize(); return m_GiftId; } protected set { m_GiftId = value; } }
		public string Product { get { Initialize(); return m_Product; } protected set { m_Product = value; } }
		// 自选格子：每格可选的奖池类型（GiftPacksPoolConfig.Type）
		public int[] Custom { get { Initialize(); return m_Custom; } protected set { m_Custom = value; } }

		public int CustomNum => Custom?.Length ?? 0;
		public bool HasCustom => CustomNum > 0;

		// 奖励在 BonusId1/BonusNum1... 列
		public GiftPackConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Stage = QueryInt("Stage");
			Level = QueryInt("Level");
			Cond = QueryInt("Cond");
			CondArgs = QueryIntArrayS("CondArgs");
			GiftId = QueryInt("GiftId");
			Product = QueryString("Product");
			Custom = QueryIntArrayS("Custom");
			return base.Initialize();
		}
	}
}
