using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the theme tables; each theme table's category derives from it and names its
	/// own row class and data file.
	/// </summary>
	public class ThemeConfigCategory : ACategory<ThemeConfig>
	{
		/// <summary>
		/// 各轮（Loops）的行，轮内按 No
		/// </summary>
		private readonly Dictionary<int, Dictionary<int, ThemeConfig>> m_Loops = new Dictionary<int, Dictionary<int, ThemeConfig>>();

		/// <summary>
		/// 轮数（最大的 Loops 加 1，至少为 1）
		/// </summary>
		public int MaxLoops { get; private set; } = 1;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Loops.Clear();
			MaxLoops = 1;
			foreach (ThemeConfig config in dict.Values)
			{
				if (!m_Loops.TryGetValue(config.Loops, out var configs))
				{
					configs = new Dictionary<int, ThemeConfig>();
					m_Loops.Add(config.Loops, configs);
				}
				configs[config.No] = config;
				if (config.Loops + 1 > MaxLoops)
				{
					MaxLoops = config.Loops + 1;
				}
			}
		}

		/// <summary>
		/// 一轮的行（按 No），没有该轮时为 null
		/// </summary>
		public Dictionary<int, ThemeConfig> GetConfigs(int loops)
		{
			Initialize();
			return m_Loops.TryGetValue(loops, out var configs) ? configs : null;
		}

		public ThemeConfig GetConfig(int no, int loops = 0)
		{
			var configs = GetConfigs(loops);
			return configs != null && configs.TryGetValue(no, out var config) ? config : null;
		}

		/// <summary>
		/// 一轮中 No 最小的行
		/// </summary>
		public ThemeConfig GetFirst(int loops = 0)
		{
			ThemeConfig first = null;
			var configs = GetConfigs(loops);
			if (configs != null)
			{
				foreach (var config in configs.Values)
				{
					if (first == null || config.No < first.No)
					{
						first = config;
					}
				}
			}
			return first;
		}

		/// <summary>
		/// 一轮中最大的 No（没有行时为 0）
		/// </summary>
		public int GetMaxNo(int loops = 0)
		{
			int max = 0;
			var configs = GetConfigs(loops);
			if (configs != null)
			{
				foreach (var no in configs.Keys)
				{
					if (no > max)
					{
						max = no;
					}
				}
			}
			return max;
		}
	}

	/// <summary>
	/// The base of the theme tables' rows: the columns theme code reads from any theme row. A row
	/// class overrides those its table holds and reads them in its Initialize; the others stay 0
	/// or null.
	/// </summary>
	public class ThemeConfig : IConfig
	{
		public virtual int No { get; protected set; }
		public virtual int Loops { get; protected set; }
		public virtual int Group { get; protected set; }
		public virtual int Reset { get; protected set; }
		public virtual int Cond { get; protected set; }
		public virtual int Cond2 { get; protected set; }
		public virtual string Name { get; protected set; }
		public virtual string Desc { get; protected set; }
		public virtual string Icon { get; protected set; }
		public virtual string Product { get; protected set; }
		// 第二个商品号（同 ActivityConfig.Product2）
		public virtual string Product2 { get; protected set; }
		public virtual int Price { get; protected set; }
		public virtual int Worth { get; protected set; }
		public virtual int UnlockType { get; protected set; }
		public virtual int UnlockValue { get; protected set; }
		public virtual int[] CostItems { get; protected set; }
		public virtual int[] CostNums { get; protected set; }
		public virtual int[] Custom { get; protected set; }
		public virtual bool Effect { get; protected set; }
		// 兑换需解锁的系统功能（UnlockType，0 为不限）
		public virtual int SysUnlock { get; protected set; }

		/// <summary>
		/// Bought with a store product (real money), as ActivityConfig.IsCharge.
		/// </summary>
		public bool IsCharge => !string.IsNullOrEmpty(Product);

		/// <summary>
		/// 第二个商品号的售卖期内（见 ConfigBonusExtension.IsInSale）
		/// </summary>
		public bool IsInSale()
		{
			return ConfigBonusExtension.IsInSale(this);
		}

		/// <summary>
		/// 既不是商店商品也没有价格（同 ActivityConfig.IsFree）
		/// </summary>
		public bool IsFree()
		{
			return string.IsNullOrEmpty(Product) && Price <= 0;
		}

		/// <summary>
		/// 档位的解锁条件（UnlockType/UnlockValue，编号同主题的 CondType，见 ActivityUnlock）；theme 为调用方所在的主题
		/// </summary>
		public bool IsUnlock(Role role, Theme theme)
		{
			return ActivityUnlock.IsUnlock(role, UnlockType, UnlockValue);
		}
	}
}
