using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class ThroneStarConfigCategory : ACategory<ThroneStarConfig>
	{
		public static ThroneStarConfigCategory Instance;

		private readonly Dictionary<int, List<ThroneStarConfig>> m_Qualities = new Dictionary<int, List<ThroneStarConfig>>();

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Qualities.Clear();
			foreach (ThroneStarConfig config in dict.Values)
			{
				if (!m_Qualities.TryGetValue(config.Quality, out List<ThroneStarConfig> stars))
				{
					stars = new List<ThroneStarConfig>();
					m_Qualities.Add(config.Quality, stars);
				}
				stars.Add(config);
			}
		}

		/// <summary>
		/// The row of a quality's star, or null.
		/// </summary>
		public ThroneStarConfig GetConfig(int quality, int star)
		{
			return m_Qualities.TryGetValue(quality, out List<ThroneStarConfig> stars) ? stars.Find(c => c.Star == star) : null;
		}

		/// <summary>
		/// The pieces that raising a throne of that quality to the star costs, or 0.
		/// </summary>
		public int GetStarChipNum(int quality, int star)
		{
			return GetConfig(quality, star)?.ChipNum ?? 0;
		}

		/// <summary>
		/// The pieces one throne of that quality is composed of: the pieces of its star 0 row
		/// (guessed: a throne is composed at star 0), or 0.
		/// </summary>
		public int GetComposeNum(int quality)
		{
			return GetStarChipNum(quality, 0);
		}

		/// <summary>
		/// The most unit slots a throne of that quality opens at any star (0 without rows).
		/// </summary>
		public int GetMaxSlot(int quality)
		{
			int max = 0;
			if (m_Qualities.TryGetValue(quality, out List<ThroneStarConfig> stars))
			{
				foreach (ThroneStarConfig config in stars)
				{
					if (config.Slot > max)
						max = config.Slot;
				}
			}
			return max;
		}
	}

	/// <summary>
	/// One star of the thrones of a quality: the pieces it costs, the skill level it gives and
	/// the unit slots it opens.
	/// </summary>
	public class ThroneStarConfig : IConfig
	{
		protected int m_Quality;
		protected int m_Star;
		protected int m_ChipNum;
		protected int m_SkillLv;
		protected int m_Slot;

		// 列名 Quality、Star、ChipNum、Slot 为推测
		public int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public int Star { get { Initialize(); return m_Star; } protected set { m_Star = value; } }
		public int ChipNum { get { Initialize(); return m_ChipNum; } protected set { m_ChipNum = value; } }
		public int SkillLv { get { Initialize(); return m_SkillLv; } protected set { m_SkillLv = value; } }
		public int Slot { get { Initialize(); return m_Slot; } protected set { m_Slot = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Quality = QueryInt("Quality");
			Star = QueryInt("Star");
			ChipNum = QueryInt("ChipNum");
			SkillLv = QueryInt("SkillLv");
			Slot = QueryInt("Slot");
			return base.Initialize();
		}
	}
}
