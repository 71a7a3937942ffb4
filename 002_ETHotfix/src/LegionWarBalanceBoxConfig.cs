using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The legion war balance boxes: per outcome (Group: 1 the war was won, 2 lost) the prizes a
	/// box may hold (ItemId, Num) and their weights (Weight). Column names guessed.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionWarBalanceBoxConfigCategory : ACategory<LegionWarBalanceBoxConfig>
	{
		public static LegionWarBalanceBoxConfigCategory Instance;

		protected Dictionary<int, LegionWarBalanceBoxGroupConfig> m_Groups = new Dictionary<int, LegionWarBalanceBoxGroupConfig>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Groups = new Dictionary<int, LegionWarBalanceBoxGroupConfig>();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				var config = dict[id];
				if (!m_Groups.TryGetValue(config.Group, out var group))
				{
					group = new LegionWarBalanceBoxGroupConfig();
					m_Groups.Add(config.Group, group);
				}
				group.Configs.Add(config);
				group.Weights.Add(config.Weight);
			}
		}

		/// <summary>
		/// The prizes of the outcome, null for an outcome no row has.
		/// </summary>
		public LegionWarBalanceBoxGroupConfig GetConfig(int group)
		{
			Initialize();
			return m_Groups.TryGetValue(group, out var result) ? result : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// The prizes of one outcome, in Id order, with their weights.
	/// </summary>
	public class LegionWarBalanceBoxGroupConfig
	{
		public List<LegionWarBalanceBoxConfig> Configs { get; } = new List<LegionWarBalanceBoxConfig>();
		public List<int> Weights { get; } = new List<int>();

		/// <summary>
		/// One prize drawn by weight.
		/// </summary>
		public BonusInfo Select(RandomX random)
		{
			var config = Configs[random.Select(Weights)];
			return BonusInfo.Build(config.ItemId, config.Num);
		}
	}

	public class LegionWarBalanceBoxConfig : IConfig
	{
		protected int m_Group;
		protected int m_ItemId;
		protected int m_Num;
		protected int m_Weight;

		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public int ItemId { get { Initialize(); return m_ItemId; } protected set { m_ItemId = value; } }
		public int Num { get { Initialize(); return m_Num; } protected set { m_Num = value; } }
		public int Weight { get { Initialize(); return m_Weight; } protected set { m_Weight = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			ItemId = QueryInt("ItemId");
			Num = QueryInt("Num");
			Weight = QueryInt("Weight");
			return base.Initialize();
		}
	}
}
