using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The explore products, gathered by Group (see ExploreGroup): a group's chapter-0 row and its
	/// rows for other chapters.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ExploreConfigCategory : ACategory<ExploreConfig>
	{
		public static ExploreConfigCategory Instance;

		protected Dictionary<int, ExploreGroup> m_Groups;

		public ICollection<ExploreGroup> GetGroups()
		{
			return m_Groups.Values;
		}

		/// <summary>
		/// The chapter-0 row of the group that yields a product type (ExploreConfig.ProductType),
		/// or null.
		/// </summary>
		public ExploreConfig GetConfig(int type)
		{
			foreach (var group in m_Groups.Values)
			{
				if (!group.Disable && group.Config != null && group.Config.Type == type)
					return group.Config;
			}
			return null;
		}

		public ExploreGroup GetGroup(int group)
		{
			return m_Groups.GetValue(group);
		}

		public override void EndInit()
		{
			base.EndInit();
			m_Groups = new Dictionary<int, ExploreGroup>();
			foreach (var config in dict.Values)
			{
				if (!m_Groups.TryGetValue(config.Group, out var group))
				{
					group = ExploreGroup.Create(config);
					m_Groups.Add(config.Group, group);
				}
				group.Add(config);
			}
			Instance = this;
		}
	}

	public class ExploreConfig : IConfig
	{
		/// <summary>
		/// The product types, as the row's Type reads them (1 gold, 2 exp, 3 unit exp, 4 dust).
		/// </summary>
		public enum ProductType
		{
			Gold = 1,
			Exp = 2,
			UnitExp = 3,
			Dust = 4,
		}

		/// <summary>
		/// The gold presents by index (0 to 2).
		/// </summary>
		public enum CoinItem
		{
			Coupon_3hFrom = 0,
			Coupon_2hFrom = 1,
			Coupon_1hFrom = 2,
		}

		protected int m_Group;
		protected int m_Chapter;
		protected bool m_Disable;
		protected int m_UnlockChapter;
		protected int m_UnlockLevel;
		protected int m_UnlockTheme;
		protected int m_UnlockFeature;
		protected int m_Type;
		protected int m_Item;
		protected int m_Num;
		protected int[] m_Items;
		protected int[] m_ItemWeights;
		protected bool m_Random;
		protected int m_Interval;

		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public int Chapter { get { Initialize(); return m_Chapter; } protected set { m_Chapter = value; } }
		public bool Disable { get { Initialize(); return m_Disable; } protected set { m_Disable = value; } }
		public int UnlockChapter { get { Initialize(); return m_UnlockChapter; } protected set { m_UnlockChapter = value; } }
		public int UnlockLevel { get { Initialize(); return m_UnlockLevel; } protected set { m_UnlockLevel = value; } }
		// 主题类型：该主题在且未过期时才产出
		public int UnlockTheme { get { Initialize(); return m_UnlockTheme; } protected set { m_UnlockTheme = value; } }
		public int UnlockFeature { get { Initialize(); return m_UnlockFeature; } protected set { m_UnlockFeature = value; } }
		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public int Item { get { Initialize(); return m_Item; } protected set { m_Item = value; } }
		public int Num { get { Initialize(); return m_Num; } protected set { m_Num = value; } }
		public int[] Items { get { Initialize(); return m_Items; } protected set { m_Items = value; } }
		public int[] ItemWeights { get { Initialize(); return m_ItemWeights; } protected set { m_ItemWeights = value; } }
		// 未满一个间隔的进度按比例有机会提前产出
		public bool Random { get { Initialize(); return m_Random; } protected set { m_Random = value; } }
		// 产出间隔（秒）：每间隔产出一次 GetProduct
		public int Interval { get { Initialize(); return m_Interval; } protected set { m_Interval = value; } }

		/// <summary>
		/// The seconds between two products; with additional, shortened by the role's explore speed
		/// privilege (its attribute name is guessed), as Role.GetProfit lowers a value.
		/// </summary>
		public int GetInterval(Role role, bool additional = true)
		{
			if (!additional)
				return Interval;
			Fix64 rate = role.ProfitData.GetAttr("ExploreSpeed");
			return rate == Fix64.zero ? Interval : ((1 - rate) * Interval).int_value;
		}

		/// <summary>
		/// What this row's group yields at a chapter and level: the Num of the group's row for
		/// that chapter, 0 while it is locked.
		/// </summary>
		public int GetProduct(int chapter, int level)
		{
			return ExploreConfigCategory.Instance.GetGroup(Group)?.GetConfig(chapter, level)?.Num ?? 0;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			Chapter = QueryInt("Chapter");
			Disable = QueryBoolean("Disable");
			UnlockChapter = QueryInt("UnlockChapter");
			UnlockLevel = QueryInt("UnlockLevel");
			UnlockTheme = QueryInt("UnlockTheme");
			UnlockFeature = QueryInt("UnlockFeature");
			Type = QueryInt("Type");
			Item = QueryInt("Item");
			Num = QueryInt("Num");
			Items = QueryIntArrayS("Items");
			ItemWeights = QueryIntArrayS("ItemWeights");
			Random = QueryBoolean("Random");
			Interval = QueryInt("Interval");
			return base.Initialize();
		}
	}
}
