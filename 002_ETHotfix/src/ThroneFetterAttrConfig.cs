using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The levels of the throne fetters (神匣羁绊, ThroneFetterConfig): the star all its thrones need for
	/// the level and the attributes it gives.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ThroneFetterAttrConfigCategory : ACategory<ThroneFetterAttrConfig>
	{
		public static ThroneFetterAttrConfigCategory Instance;

		protected Dictionary<(int, int), ThroneFetterAttrConfig> m_Levels;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Levels = new Dictionary<(int, int), ThroneFetterAttrConfig>();
			foreach (ThroneFetterAttrConfig config in dict.Values)
			{
				m_Levels[(config.FetterId, config.Level)] = config;
			}
		}

		/// <summary>
		/// The row of the fetter's level row (level 0 the first: the fetter read one below its stored level), or null.
		/// </summary>
		public ThroneFetterAttrConfig GetConfig(int fetterId, int level)
		{
			Initialize();
			return m_Levels.TryGetValue((fetterId, level), out var config) ? config : null;
		}

		/// <summary>
		/// The star the player's thrones of the fetter reach together: the lowest star among them,
		/// 0 while one is missing or the fetter is unknown.
		/// </summary>
		public int GetFetterLevel(Player player, int fetterId)
		{
			var fetter = ThroneFetterConfigCategory.Instance.Get(fetterId);
			if (fetter == null || fetter.Group.Length == 0)
				return 0;
			int star = int.MaxValue;
			foreach (int classId in fetter.Group)
			{
				int value = player.Thrones.Get(classId)?.Star ?? 0;
				if (value < star)
					star = value;
			}
			return star;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ThroneFetterAttrConfig : IConfig
	{
		protected int m_FetterId;
		protected int m_Level;
		protected int m_Star;
		protected List<AttrInfo> m_Attrs;

		// 列名 FetterId、Level、Star 与属性列 Attr1/AttrValue1… 为推测
		public int FetterId { get { Initialize(); return m_FetterId; } protected set { m_FetterId = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		// 该级所需的星级
		public int Star { get { Initialize(); return m_Star; } protected set { m_Star = value; } }

		public List<AttrInfo> GetAttrs()
		{
			Initialize();
			return m_Attrs;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			FetterId = QueryInt("FetterId");
			Level = QueryInt("Level");
			Star = QueryInt("Star");
			var attrs = new List<AttrInfo>();
			foreach (var kv in MultiAttrConfigHelper.BuildReadOnlyMulti(this))
			{
				attrs.Add(AttrInfo.Create(kv.Key, kv.Value));
			}
			m_Attrs = attrs;
			return base.Initialize();
		}
	}
}
