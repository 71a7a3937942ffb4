using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class CollectionGroupConfigCategory : ACategory<CollectionGroupConfig>
	{
		public static CollectionGroupConfigCategory Instance;

		private readonly Dictionary<int, CollectionGroupConfig> m_BySkill = new Dictionary<int, CollectionGroupConfig>();
		private readonly Dictionary<int, CollectionGroupConfig> m_ByCollection = new Dictionary<int, CollectionGroupConfig>();

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_BySkill.Clear();
			m_ByCollection.Clear();
			foreach (CollectionGroupConfig config in dict.Values)
			{
				if (config.Skill > 0)
					m_BySkill[config.Skill] = config;
				if (config.Collections == null)
					continue;
				foreach (int collection in config.Collections)
					m_ByCollection[collection] = config;
			}
		}

		/// <summary>
		/// The group whose skill this is, or null.
		/// </summary>
		public CollectionGroupConfig GetSkillGroupConfig(int skillId)
		{
			m_BySkill.TryGetValue(skillId, out CollectionGroupConfig config);
			return config;
		}

		/// <summary>
		/// The id of the group whose skill this is, or 0.
		/// </summary>
		public int GetSkillGroup(int skillId)
		{
			return GetSkillGroupConfig(skillId)?.Id ?? 0;
		}

		/// <summary>
		/// The id of the group a collection belongs to, or 0.
		/// </summary>
		public int GetGroupByCollection(int collection)
		{
			m_ByCollection.TryGetValue(collection, out CollectionGroupConfig config);
			return config?.Id ?? 0;
		}

		/// <summary>
		/// All collections of the group a collection belongs to (empty when it has none).
		/// </summary>
		public int[] GetCollectionsById(int collection)
		{
			m_ByCollection.TryGetValue(collection, out CollectionGroupConfig config);
			return config?.Collections ?? new int[0];
		}
	}

	/// <summary>
	/// One collection group: its collections, the skill it gives and the highest group level.
	/// </summary>
	public class CollectionGroupConfig : IConfig
	{
		protected int[] m_Collections;
		protected int m_Skill;
		protected int m_SkillQuality;
		protected int m_MaxLevel;

		// 组内收藏品（列名为推测）
		public int[] Collections { get { Initialize(); return m_Collections; } protected set { m_Collections = value; } }
		public int Skill { get { Initialize(); return m_Skill; } protected set { m_Skill = value; } }
		public int SkillQuality { get { Initialize(); return m_SkillQuality; } protected set { m_SkillQuality = value; } }
		public int MaxLevel { get { Initialize(); return m_MaxLevel; } protected set { m_MaxLevel = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Collections = QueryIntArrayS("Collections");
			Skill = QueryInt("Skill");
			SkillQuality = QueryInt("SkillQuality");
			MaxLevel = QueryInt("MaxLevel");
			return base.Initialize();
		}
	}
}
