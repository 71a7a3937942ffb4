using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class ShapesStarConfigCategory : ACategory<ShapesStarConfig>
	{
		public static ShapesStarConfigCategory Instance;

		private readonly Dictionary<int, List<ShapesStarConfig>> m_Groups = new Dictionary<int, List<ShapesStarConfig>>();

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Groups.Clear();
			foreach (ShapesStarConfig config in dict.Values)
			{
				if (!m_Groups.TryGetValue(config.Group, out List<ShapesStarConfig> stars))
				{
					stars = new List<ShapesStarConfig>();
					m_Groups.Add(config.Group, stars);
				}
				stars.Add(config);
			}
		}

		/// <summary>
		/// The row of a star of a star group (ShapesConfig.Group), or null.
		/// </summary>
		public ShapesStarConfig GetConfig(int group, int star)
		{
			Initialize();
			return m_Groups.TryGetValue(group, out List<ShapesStarConfig> stars) ? stars.Find(c => c.Star == star) : null;
		}

		/// <summary>
		/// The highest star of a star group (0 without rows).
		/// </summary>
		public int GetMaxStar(int group)
		{
			Initialize();
			int max = 0;
			if (m_Groups.TryGetValue(group, out List<ShapesStarConfig> stars))
			{
				foreach (ShapesStarConfig config in stars)
				{
					if (config.Star > max)
						max = config.Star;
				}
			}
			return max;
		}
	}

	/// <summary>
	/// One star of a shape star group: the chips raising a shape to it costs and the attributes
	/// it adds.
	/// </summary>
	public class ShapesStarConfig : IConfig
	{
		protected int m_Group;
		protected int m_Star;
		protected int m_ChipNum;
		protected IReadOnlyDictionary<string, Fix64> m_ExtAttrs;

		// 列名 Group、Star、ChipNum 与属性列 Attr1/AttrValue1… 为推测（同 ThroneStarConfig）
		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public int Star { get { Initialize(); return m_Star; } protected set { m_Star = value; } }
		public int ChipNum { get { Initialize(); return m_ChipNum; } protected set { m_ChipNum = value; } }

		/// <summary>
		/// Adds this star's attributes to attrs.
		/// </summary>
		public void GetExtAttrs(Dictionary<string, Fix64> attrs)
		{
			Initialize();
			foreach (var kv in m_ExtAttrs)
			{
				attrs.AddValue(kv.Key, kv.Value);
			}
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			Star = QueryInt("Star");
			ChipNum = QueryInt("ChipNum");
			return base.Initialize();
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_ExtAttrs = MultiAttrConfigHelper.BuildReadOnlyMulti(this);
		}
	}
}
