using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class ZodiacConfigCategory : ACategory<ZodiacConfig>
	{
		public static ZodiacConfigCategory Instance;

		private readonly Dictionary<UnitJob, List<ZodiacConfig>> m_JobConfigs = new Dictionary<UnitJob, List<ZodiacConfig>>();

		public override void EndInit()
		{
			base.EndInit();
			m_JobConfigs.Clear();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				ZodiacConfig config = dict[id];
				if (!m_JobConfigs.TryGetValue(config.Job, out var list))
				{
					m_JobConfigs[config.Job] = list = new List<ZodiacConfig>();
				}
				list.Add(config);
			}
			Instance = this;
		}

		/// <summary>
		/// The stars of a job, in Id order (empty for none).
		/// </summary>
		public List<ZodiacConfig> GetJobAttrs(UnitJob job)
		{
			return m_JobConfigs.TryGetValue(job, out var list) ? list : new List<ZodiacConfig>();
		}

		/// <summary>
		/// The layer a job's zodiac has reached: the lowest level among its stars other than the
		/// skill stars (each layer takes every such star one level up); 0 for a job without stars.
		/// </summary>
		public int GetJobLevel(Player player, UnitJob job)
		{
			int level = -1;
			foreach (ZodiacConfig config in this.GetJobAttrs(job))
			{
				if (config.Type == ZodiacType.SkillStar)
				{
					continue;
				}
				int starLevel = player.Zodiac.GetLevel(config.Id);
				if (level < 0 || starLevel < level)
				{
					level = starLevel;
				}
			}
			return level < 0 ? 0 : level;
		}
	}

	/// <summary>
	/// One zodiac star of a job: its kind, its attribute group (levels in ZodiacAttrConfig) and
	/// its highest level.
	/// </summary>
	public class ZodiacConfig : IConfig
	{
		protected UnitJob m_Job;
		protected ZodiacType m_Type;
		protected int m_Group;
		protected int m_MaxLv;

		public UnitJob Job { get { Initialize(); return m_Job; } protected set { m_Job = value; } }
		public ZodiacType Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public int MaxLv { get { Initialize(); return m_MaxLv; } protected set { m_MaxLv = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Job = QueryEnum<UnitJob>("Job");
			Type = QueryEnum<ZodiacType>("Type");
			Group = QueryInt("Group");
			MaxLv = QueryInt("MaxLv");
			return base.Initialize();
		}
	}
}
