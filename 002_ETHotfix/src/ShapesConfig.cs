using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class ShapesConfigCategory : ACategory<ShapesConfig>
	{
		public static ShapesConfigCategory Instance;

		private readonly Dictionary<int, ShapesConfig> m_ByItem = new Dictionary<int, ShapesConfig>();
		private readonly Dictionary<int, int> m_BySkill = new Dictionary<int, int>();

		/// <summary>
		/// The skills that shapes carry (Skill above zero).
		/// </summary>
		public ICollection<int> Skills => m_BySkill.Keys;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_ByItem.Clear();
			m_BySkill.Clear();
			foreach (ShapesConfig config in dict.Values)
			{
				m_ByItem[config.Item] = config;
				if (config.Skill > 0)
					m_BySkill[config.Skill] = config.Id;
			}
		}

		/// <summary>
		/// The item that stands for a shape, or 0.
		/// </summary>
		public int GetShapeItem(int id)
		{
			return Get(id)?.Item ?? 0;
		}

		/// <summary>
		/// The shape row of a shape item, or null.
		/// </summary>
		public ShapesConfig GetConfig(int itemId)
		{
			m_ByItem.TryGetValue(itemId, out ShapesConfig config);
			return config;
		}

		/// <summary>
		/// The shape id of a shape item, or 0.
		/// </summary>
		public int GetShape(int itemId)
		{
			return GetConfig(itemId)?.Id ?? 0;
		}

		/// <summary>
		/// The shape that carries a skill, or 0.
		/// </summary>
		public int GetShapeBySkill(int skillId)
		{
			m_BySkill.TryGetValue(skillId, out int id);
			return id;
		}

		/// <summary>
		/// The items of the shapes of one quality.
		/// </summary>
		public List<int> GetShapesByQuality(int quality)
		{
			var items = new List<int>();
			foreach (ShapesConfig config in Values)
			{
				if (config.Quality == quality)
					items.Add(config.Item);
			}
			return items;
		}
	}

	/// <summary>
	/// One castle shape: its item, quality, model, attack type, skill and star group,
	/// and what its chips break down into.
	/// </summary>
	public class ShapesConfig : IConfig
	{
		protected int m_Item;
		protected int m_Quality;
		protected int m_Sort;
		protected string m_Model;
		protected AtkType m_AtkType;
		protected int m_Skill;
		protected int m_Group;
		protected int m_DItem;
		protected int m_DItemNum;
		protected bool m_IsLimit;
		protected bool m_Disable;

		public int Item { get { Initialize(); return m_Item; } protected set { m_Item = value; } }
		public int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public int Sort { get { Initialize(); return m_Sort; } protected set { m_Sort = value; } }
		public string Model { get { Initialize(); return m_Model; } protected set { m_Model = value; } }
		public AtkType AtkType { get { Initialize(); return m_AtkType; } protected set { m_AtkType = value; } }
		public int Skill { get { Initialize(); return m_Skill; } protected set { m_Skill = value; } }
		// 星级表的组
		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		// 碎片分解所得道具与数量
		public int DItem { get { Initialize(); return m_DItem; } protected set { m_DItem = value; } }
		public int DItemNum { get { Initialize(); return m_DItemNum; } protected set { m_DItemNum = value; } }
		public bool IsLimit { get { Initialize(); return m_IsLimit; } protected set { m_IsLimit = value; } }
		// 列名为推测（同 UnitConfig 的 Disable）
		public bool Disable { get { Initialize(); return m_Disable; } protected set { m_Disable = value; } }

		public bool IsDisable()
		{
			return Disable;
		}

		/// <summary>
		/// The row of a star of this shape's star group, or null.
		/// </summary>
		public ShapesStarConfig GetStarConfig(int star)
		{
			return ShapesStarConfigCategory.Instance.GetConfig(Group, star);
		}

		/// <summary>
		/// The chips raising this shape from the star to the next cost (the next star's ChipNum), 0
		/// past the last star.
		/// </summary>
		public int GetUpgradeStarChip(int star)
		{
			return GetStarConfig(star + 1)?.ChipNum ?? 0;
		}

		/// <summary>
		/// The chips making (unlocking) this shape cost: those of its first star.
		/// </summary>
		public int GetComposeChip()
		{
			return GetUpgradeStarChip(0);
		}

		/// <summary>
		/// The highest star of this shape's star group.
		/// </summary>
		public int GetMaxStar()
		{
			return ShapesStarConfigCategory.Instance.GetMaxStar(Group);
		}

		/// <summary>
		/// Adds the attributes of the shape at the star (its star row's), each times exchange (the
		/// artisan level's conversion rate, taken as a plain factor: a guess), to attrs; nothing for a star the group lacks.
		/// </summary>
		public void GetAttrs(Dictionary<string, Fix64> attrs, int star, Fix64 exchange)
		{
			ShapesStarConfig config = GetStarConfig(star);
			if (config == null)
			{
				return;
			}
			Dictionary<string, Fix64> starAttrs = new Dictionary<string, Fix64>();
			config.GetExtAttrs(starAttrs);
			foreach (var kv in starAttrs)
			{
				attrs.AddValue(kv.Key, kv.Value * exchange);
			}
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Item = QueryInt("Item");
			Quality = QueryInt("Quality");
			Sort = QueryInt("Sort");
			Model = QueryString("Model");
			AtkType = QueryEnum<AtkType>("AtkType");
			Skill = QueryInt("Skill");
			Group = QueryInt("Group");
			DItem = QueryInt("DItem");
			DItemNum = QueryInt("DItemNum");
			IsLimit = QueryBoolean("IsLimit");
			Disable = QueryBoolean("Disable");
			return base.Initialize();
		}
	}
}
